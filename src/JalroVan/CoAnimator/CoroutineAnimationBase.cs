/*
 * Drives a time-based animation whose progress rises from 0 to 1 over duration after an initial
 * delay, advanced by the deltaTime its caller sets before each Update. Started runs once when the
 * delay runs out, and subclasses read eased progress through GetCurvedProgress. Update ends the
 * animation early when its tracked object is gone or sits under the ResourcesManager root.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace JalroVan.CoAnimator {
	public abstract class CoroutineAnimationBase {
		public string id { get; protected set; }
		public float duration { get; protected set; }
		public float initialDelay { get; protected set; }
		public float progress { get; protected set; }
		public bool completed { get; protected set; }
		public bool useUnscaledDeltaTime { get; protected set; }
		internal float deltaTime { get; set; }
		internal bool cancelled { get; set; }
		public bool pingpong { get; set; }
		public List<CoroutineAnimationBase> attachedAnimations { get; set; }
		public Ease easing { get; protected set; }
		public EasingFunction.Function easingFunction { get; protected set; }

		public bool started { get; private set; }
		public bool requiresCustomCoroutine { get; protected set; }

		public Object objectReference { get; protected set; }

		public bool shouldCheckObjectReference { get; protected set; }

		private bool needsReversing;
		private bool needsCompleting;

		private float initialDelayTimer;

		public CoroutineAnimationBase(string id, Object objectReference, float initialDelay, float duration, bool useUnscaledDeltaTime, Ease easing) {
			this.id = id;
			this.initialDelay = initialDelay;
			this.duration = duration;
			this.useUnscaledDeltaTime = useUnscaledDeltaTime;
			this.easing = easing;

			easingFunction = EasingFunction.GetEasingFunction(this.easing);

			this.objectReference = objectReference;
			if (objectReference != null) {
				// Only a reference given at construction is checked, so animations built without
				// one never end early this way.
				shouldCheckObjectReference = true;
			}

			attachedAnimations = new List<CoroutineAnimationBase>();

			progress = 0;
			completed = false;
			started = false;

			initialDelayTimer = initialDelay;
		}

		public void SetTimeLeft(float timeLeft) {
			initialDelayTimer = 0;
			// Keeps the elapsed part and adds timeLeft: at progress 0.5 of 2 seconds with timeLeft
			// 3, duration becomes 1 + 3 = 4, while progress stays 0.5.
			duration = progress * duration + timeLeft;
			completed = false;
			pingpong = false;
			foreach (CoroutineAnimationBase animation in attachedAnimations) {
				animation.SetTimeLeft(timeLeft);
			}
		}

		internal virtual void Update() {
			if (shouldCheckObjectReference) {
				if (objectReference == null) {
					completed = true;
					return;
				} else if (objectReference is Transform && 
				           ((Transform)objectReference).root == ResourcesManager.Instance.transform) {
					completed = true;
					return;
				}
			}
			UpdateProgress();
		}

		internal virtual void Started() { }

		internal virtual IEnumerator CustomCoroutine() {
			yield break;
		}

		private void UpdateProgress() {
			if (CheatsManager.GetSwitch(CheatSwitchType.QuickAnimation)) {
				// Scales the caller's deltaTime itself, so with this switch on the animation runs
				// five times faster.
				deltaTime *= 5;
			}
			if (initialDelayTimer > 0) {
				initialDelayTimer -= deltaTime;
				progress = 0;
				started = false;
				return;
			} else if (!started) {
				Started();
				started = true;
			}
			// With zero duration and a positive deltaTime the quotient is infinite and clamps
			// straight to 1.
			progress = Mathf.Clamp01(progress + deltaTime / duration);
			if (progress >= 1f) {
				if (pingpong) {
					// The first Update at 1 only sets a flag, so the subclass gets a full frame at
					// progress 1 before reversing or completing.
					if (!needsReversing) {
						needsReversing = true;
					} else {
						needsReversing = false;
						progress = 0;
						Pingpong();
					}
				} else if (!needsCompleting) {
					needsCompleting = true;
				} else {
					completed = true;
				}
			};
		}

		protected float GetCurvedProgress() {
			return easingFunction(0, 1, progress);
		}

		protected abstract void Pingpong();
	}
}
