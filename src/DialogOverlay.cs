/*
 * Runs one modal dialog that is set up either as a confirm dialog with two buttons or as a notice
 * with one button. A caller runs a Setup method, then Enter to fade it in. Confirm and Cannel lock
 * both buttons and run their stored callback once. Exit is called only when no callback is stored,
 * so a callback that is given must close or replace the dialog itself. Awake must run before Enter
 * or Exit, because it caches the CanvasGroup they use.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class DialogOverlay : MonoBehaviour {
	[SerializeField]
	private LootyText title;
	[SerializeField]
	private LootyText content;
	[SerializeField]
	private LootyButton confirmButton;
	[SerializeField]
	private LootyButton cancelButton;
	
	/// <summary>
	/// Each one is cleared when it is taken, so it can run only once per setup.
	/// </summary>
	private Action confirmCallback;
	private Action cancelCallback;
	
	private CanvasGroup group;
	public bool IsActive { get { return active; } }
	/// <summary>
	/// Read by the delayed hide in Exit, so an Enter during the fade-out keeps the dialog visible.
	/// </summary>
	private bool active = false;
	
	public void Awake() {
		group = GetComponent<CanvasGroup>();
	}
	
	public void Enter() {
		active = true;
		MitabexHelper.SetVisibleAndInteractable(group, true, MitabexHelper.LayoutElementAction.NoAction);
		CoAnimatorHelper.LerpAlphaTo(group, 1, 0.3f, 0, Ease.EaseInOutCubic, true);
		GetComponentsInChildren<AnimateInterfaceElement>().ForEach(x => x.Enter(InterfaceManager.Instance.CurrentScreen));
	}
	
	public void Exit(bool immediately = false) {
		active = false;
		// With immediately set, the dialog is hidden at once and the child exit animations are not
		// run.
		if(immediately) {
			MitabexHelper.SetVisibleAndInteractable(group, false, MitabexHelper.LayoutElementAction.NoAction);
		}
		else {
			var fadeOut = CoAnimatorHelper.LerpAlphaTo(group, 0, 0.3f, 0.3f, Ease.EaseInOutCubic, true);
			// The hide checks active again because Enter may have reopened the dialog before the
			// fade ended.
			CoAnimator.SetCallbackAfter(fadeOut, () => { if(!active) {MitabexHelper.SetVisibleAndInteractable(group, false, MitabexHelper.LayoutElementAction.NoAction);} }, null);
			
			GetComponentsInChildren<AnimateInterfaceElement>().ForEach(x => x.Exit(InterfaceManager.Instance.CurrentScreen));
		}
	}
	
	public void SetupConfirmDialog(string titleString, Action confirmCallback, string contentString = null, string confirmString = null, string cancelString = null, Action cancelCallback = null) {
		// Both buttons are re-enabled here because Confirm and Cannel leave them disabled.
		confirmButton.interactable = true;
		cancelButton.interactable = true;
		
		title.UnlocalizedTitle = titleString;
		// Empty or null content hides the text line instead of showing a blank one.
		if(contentString == null || contentString == string.Empty) {
			content.gameObject.SetActive(false);
		}
		else {
			content.UnlocalizedTitle = contentString;
			content.gameObject.SetActive(true);
		}
		
		this.confirmCallback = confirmCallback;
		this.cancelCallback = cancelCallback;
		
		// Only null falls back to the localized default, so an empty string gives an empty label.
		if(confirmString != null) {
			confirmButton.UnlocalizedTitle = confirmString;
		}
		else {
			confirmButton.UnlocalizedTitle = InterfaceManager.Instance.GetLocalizedString("dialog_confirm", false);
		}
		
		if(cancelString != null) {
			cancelButton.UnlocalizedTitle = cancelString;
		}
		else {
			cancelButton.UnlocalizedTitle = InterfaceManager.Instance.GetLocalizedString("dialog_cancel", false);
		}
		cancelButton.gameObject.SetActive(true);
	}
	
	public void SetupNoticeDialog(string titleString, Action confirmCallback = null, string contentString = null, string confirmString = null) {
		confirmButton.interactable = true;
		// The cancel button is disabled and hidden, and its callback is cleared, so a callback
		// left from an earlier confirm dialog cannot run.
		cancelButton.interactable = false;
		
		title.UnlocalizedTitle = titleString;
		if(contentString == null || contentString == string.Empty) {
			content.gameObject.SetActive(false);
		}
		else {
			content.UnlocalizedTitle = contentString;
			content.gameObject.SetActive(true);
		}
		
		this.confirmCallback = confirmCallback;
		this.cancelCallback = null;
		
		if(confirmString != null) {
			confirmButton.UnlocalizedTitle = confirmString;
		}
		else {
			confirmButton.UnlocalizedTitle = InterfaceManager.Instance.GetLocalizedString("ok_button", false);
		}
		
		cancelButton.gameObject.SetActive(false);
	}

	public void Confirm() {
		// disable user input to prevent double-trigger / multi-task;
		confirmButton.interactable = false;
		cancelButton.interactable = false;
		
		// Cleared before use, so a later Confirm without a new Setup falls back to Exit, and a
		// callback that sets up the next dialog keeps that dialog's own callback.
		Action callback = confirmCallback;
		confirmCallback = null;
		if(callback != null) {
			callback();
		}
		else {
			Exit();
		}
	}
	
	public void Cannel() {
		// disable user input to prevent double-trigger / multi-task;
		confirmButton.interactable = false;
		cancelButton.interactable = false;
		
		// Mirrors Confirm: the callback is taken and cleared before it runs.
		Action callback = cancelCallback;
		cancelCallback = null;
		if(callback != null) {
			callback();
		}
		else {
			Exit();
		}
	}
}
