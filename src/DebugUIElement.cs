/*
 * Base for debug panel entries: a subclass names a Resources path, InstantiateBehavior clones that
 * prefab and returns its DebugUIBehavior, or null if the load fails, and SetCaption stores Caption
 * then calls RefreshElement.
 */
using UnityEngine;

public abstract class DebugUIElement
{
    public string Caption { get; protected set; }

	protected abstract string _resourcePath
	{
		get;
	}

	public virtual DebugUIBehavior InstantiateBehavior()
	{
		Object UIResourcePrefab = Resources.Load(_resourcePath);
		if (!UIResourcePrefab)
		{
			return null;
		}

        return ((GameObject)Object.Instantiate(UIResourcePrefab)).GetComponent<DebugUIBehavior>();
	}

    public void SetCaption(string newCaption)
    {
        Caption = newCaption;
        RefreshElement();
    }

    protected virtual void RefreshElement() { }
}
