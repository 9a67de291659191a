/*
 * Schedules tweens and delayed callbacks from one persistent MonoBehaviour singleton that drives
 * them all from a single looping coroutine. The static entry points build an animation object,
 * queue it by id in toAddAnimations and return that id. Each pass of ProcessAnimations hands every
 * active animation its frame time, calls its Update, drops the completed ones and only then moves
 * the queued ones into the active set, so a new animation gets its first Update on the next pass.
 * Ids let callers later cancel, pingpong or shorten an animation. The classes in the namespace
 * below give each kind its behaviour: plain callbacks, end-of-frame callbacks, value interpolation
 * and a raw progress callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using JalroVan.CoAnimator;

public class CoAnimator : MonoBehaviour
{
    private static CoAnimator instance;
    /// <summary>
    /// Lazily resolves the singleton: it reuses a CoAnimator already in the scene, or else creates
    /// a new GameObject to host one. Any static call made during play can therefore create the
    /// scheduler on demand.
    /// </summary>
    public static CoAnimator Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<CoAnimator>();
            if (instance == null)
                instance = new GameObject("Coroutine Animator").AddComponent<CoAnimator>();

            return instance;
        }
    }

    /// <summary>
    /// Serialized so the active count shows in the inspector. Only the loop writes it, after
    /// removal and again after the queued animations are merged in.
    /// </summary>
    [SerializeField] private int animationCount;

    private bool skipFrame;
    /// <summary>
    /// Animations updated each pass, keyed by id. Entries added during a pass wait in
    /// toAddAnimations until the pass ends, so this dictionary only changes between updates, apart
    /// from removals.
    /// </summary>
    private Dictionary<string, CoroutineAnimationBase> animations = new Dictionary<string, CoroutineAnimationBase>();
    private Dictionary<string, CoroutineAnimationBase> toAddAnimations = new Dictionary<string, CoroutineAnimationBase>();
    private int aniCountToSkip = 200; //number of animations that will trigger a skip frame

    private void Awake()
    {
        // Keeps one instance. A second CoAnimator, for example one placed in a later scene,
        // destroys its own GameObject, while the first one survives scene loads.
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(this);
        }
        // Turns on the frame spreading in the update loop. No other code shown here changes it.
        skipFrame = true;
    }

    private void Start()
    {
        // The whole scheduler runs inside this one coroutine. Stopping coroutines on this
        // component, or disabling its GameObject, halts every animation.
        StartCoroutine(ProcessAnimations());
    }

    private IEnumerator ProcessAnimations()
    {
        var toRemove = new List<CoroutineAnimationBase>();

        // Time that elapsed during skipped frames and has not yet been given to the animations.
        // It is added on the next pass.
        var deltaTimeOffset = 0f;
        var unscaledDeltaTimeOffset = 0f;
        var aniDeltaTime = 0f;

        while (true)
        {
            toRemove.Clear();

            var deltaTime = Time.deltaTime + deltaTimeOffset;
            var unscaledDeltaTime = Time.unscaledDeltaTime + unscaledDeltaTimeOffset;

            aniDeltaTime = Time.unscaledDeltaTime;
            deltaTimeOffset = 0;
            unscaledDeltaTimeOffset = 0;

            // Iterates over a snapshot, so callbacks that cancel or add animations during the pass
            // do not break enumeration. An entry removed mid-pass still gets its update in this
            // pass because it is still in the snapshot.
            var anims = animations.Values.ToArray();

            for (var i = 0; i < anims.Length; i++)
            {
                var anim = anims[i];
                // Every animation gets the same summed delta for this pass, picking the scaled or
                // unscaled clock by its own flag. Pausing with Time.timeScale = 0 therefore
                // freezes only the scaled ones.
                anim.deltaTime = anim.useUnscaledDeltaTime ? unscaledDeltaTime : deltaTime;
                anim.Update();
                //Run custom coroutine after initial update, as to make sure the animation can still be stopped within its first frame
                //several animations use this feature, like the callback at end of frame
                if (anim.requiresCustomCoroutine)
                {
                    // The custom coroutine is started again on every pass while the animation
                    // stays registered. Implementations must guard against running twice, as
                    // EndOfFrameCallbackAnimation does with calledBack.
                    StartCoroutine(anim.CustomCoroutine());
                }

                if (anim.completed)
                {
                    toRemove.Add(anim);
                }

                // After every 200 animations, wait a frame. Every entry gets that extra frame
                // time through the offset next pass. Example: with 16 ms frames, all indices see
                // 16 ms on this pass and 32 ms on the next.
                if (skipFrame && i > 0 && i % aniCountToSkip == 0)
                {
                    Debug.LogWarning("Too many animations, skip a frame");
                    yield return null;

                    deltaTimeOffset += Time.deltaTime;
                    unscaledDeltaTimeOffset += Time.unscaledDeltaTime;
                    aniDeltaTime += Time.unscaledDeltaTime;
                }
            }

            if (toRemove.Count > 0)
            {
                // Passes false so only the active entry is removed. A replacement queued under the
                // same id during this pass, for example by a completion callback, survives and is
                // merged below.
                toRemove.ForEach(x => _RemoveAnimation(x.id, false));
            }

            animationCount = animations.Count;

            if (toAddAnimations.Count > 0)
            {
                // Runs after removal, so an animation queued under the id of one that just
                // completed is not removed by the step above.
                toAddAnimations.ForEach(x=> animations.Add(x.Key, x.Value));
                toAddAnimations.Clear();
            }

            animationCount = animations.Count;
            yield return null;
        }
    }

    public static string CallbackNamed(string name, Action callback, float duration, bool useUnscaledDeltaTime = true, UnityEngine.Object objectReference = null)
    {
        // Outside play mode every entry point returns null (or does nothing), so no scheduler
        // GameObject is created in the editor and callers get no id.
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new CallbackAnimation(name, callback, duration, useUnscaledDeltaTime, objectReference);
        // deleteCheck is true, so a callback with the same name that is already running or queued
        // is dropped and replaced by this one.
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static string Callback(Action callback, float duration, bool useUnscaledDeltaTime = true, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        // A fresh GUID makes the id unique, so the removal done by deleteCheck finds nothing to
        // drop.
        var anim = new CallbackAnimation(System.Guid.NewGuid().ToString(), callback, duration, useUnscaledDeltaTime, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static string SetCallbackNamedAfter(string animID, string callbackName, Action callback, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var initialAnim = Instance._GetAnimation(animID);

        if (initialAnim == null)
        {
            Debug.LogError("Trying to make callback after unknown animation!");
            return null;
        }

        // The delay is counted from the moment this is queued, not from where the first animation
        // currently stands. With duration 1 and initialDelay 0.5 the callback fires 1.55 s later
        // on the same clock, even if the first animation is already half done.
        var anim = new CallbackAnimation(callbackName, callback, initialAnim.duration + initialAnim.initialDelay + 0.05f, initialAnim.useUnscaledDeltaTime, objectReference);
        // The parent is passed so the new callback is recorded in the parent's attachedAnimations
        // list.
        Instance._AddAnimation(anim, true, initialAnim);
        return anim.id;
    }

    public static string SetCallbackAfter(string animID, Action callback, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var initialAnim = Instance._GetAnimation(animID);
        if (initialAnim == null)
        {
            Debug.LogError("Trying to make callback after unknown animation!");
            return null;
        }

        // Same timing as SetCallbackNamedAfter, but with a generated id, so it never replaces
        // another callback.
        var anim = new CallbackAnimation(System.Guid.NewGuid().ToString(), callback, initialAnim.duration + initialAnim.initialDelay + 0.05f, initialAnim.useUnscaledDeltaTime, objectReference);
        Instance._AddAnimation(anim, true, initialAnim);
        return anim.id;
    }

    public static string CallbackAtEndOfFrame(Action callback, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        // Duration 0 and the unscaled clock. The callback itself runs from CustomCoroutine, after
        // the frame finishes, and not from Update.
        var anim = new EndOfFrameCallbackAnimation(System.Guid.NewGuid().ToString(), callback, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    /// <summary>
    /// Named form of Generic: it replaces any animation with the same name. Its defaults,
    /// EaseInOutCubic and the unscaled clock, differ from the Lerp defaults, EaseInOutBack and the
    /// scaled clock.
    /// </summary>
    public static string GenericNamed(string name, Action<float> callback, float duration, float initialDelay = 0f, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new CoroutineAnimation(name, callback, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static string Generic(Action<float> callback, float duration, float initialDelay = 0f, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new CoroutineAnimation(System.Guid.NewGuid().ToString(), callback, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        // deleteCheck is false because a new GUID cannot collide with an existing key, so nothing
        // needs removing before Dictionary.Add.
        Instance._AddAnimation(anim, false);
        return anim.id;
    }

    /// <summary>
    /// Float tween from whatever getter returns when the animation starts to toValue. Uses the
    /// scaled clock unless asked otherwise, so Time.timeScale affects it.
    /// </summary>
    public static string Lerp(Func<float> getter, Action<float> setter, float toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new FloatLerpAnimation(System.Guid.NewGuid().ToString(), getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, false);
        return anim.id;
    }

    public static string Lerp(Func<Vector3> getter, Action<Vector3> setter, Vector3 toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new Vector3LerpAnimation(System.Guid.NewGuid().ToString(),  getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, false);
        return anim.id;
    }

    public static string Lerp(Func<Quaternion> getter, Action<Quaternion> setter, Quaternion toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new QuaternionLerpAnimation(System.Guid.NewGuid().ToString(), getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, false);
        return anim.id;
    }

    public static string Lerp(Func<Color> getter, Action<Color> setter, Color toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new ColorLerpAnimation(System.Guid.NewGuid().ToString(), getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, false);
        return anim.id;
    }

    public static string LerpNamed(string name, Func<float> getter, Action<float> setter, float toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new FloatLerpAnimation(name, getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        // Named lerps replace any animation registered under the same name, so calling this again
        // on the same name restarts the tween instead of running two against one property.
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static string LerpNamed(string name, Func<Vector3> getter, Action<Vector3> setter, Vector3 toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new Vector3LerpAnimation(name, getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    /// <summary>
    /// The target is read from toValueGetter on every update, so the tween follows a moving target
    /// until a pingpong reverses it; from then on it swings between the start and that target.
    /// </summary>
    public static string LerpNamed(string name, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3> toValueGetter, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new Vector3LerpAnimation(name, getter, setter, toValueGetter, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static string LerpNamed(string name, Func<Quaternion> getter, Action<Quaternion> setter, Quaternion toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }

        var anim = new QuaternionLerpAnimation(name, getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static string LerpNamed(string name, Func<Color> getter, Action<Color> setter, Color toValue, float duration, float initialDelay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = false, UnityEngine.Object objectReference = null)
    {
        if (!Application.isPlaying)
        {
            return null;
        }
        var anim = new ColorLerpAnimation(name, getter, setter, toValue, initialDelay, duration, useUnscaledDeltaTime, easing, objectReference);
        Instance._AddAnimation(anim, true);
        return anim.id;
    }

    public static void SetPingpong(string id, bool pingpong)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        Instance._SetPingpong(id, pingpong);
    }

    public static void CancelAnimation(string id)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // cancelled is set before the entry is removed so that code still holding the object, such
        // as an end-of-frame coroutine that is waiting, can see it. An unknown id simply leads to
        // a no-op removal.
        var anim = Instance._GetAnimation(id);
        if (anim != null)
        {
            anim.cancelled = true;
        }
        Instance._RemoveAnimation(id);
    }

	public static void SetTimeLeft(string id, float timeLeft)
	{
	    if (!Application.isPlaying)
	    {
	        return;
	    }

	    // Also reaches animations still queued this pass, because the lookup checks
	    // toAddAnimations too. Unknown ids are ignored.
	    Instance._SetTimeLeft(id, timeLeft);
	}

    private void _AddAnimation(CoroutineAnimationBase anim, bool deleteCheck, CoroutineAnimationBase parentAnim = null)
    {
        // Dropping any entry with the same id from both dictionaries first lets the Add below
        // succeed. Without that step, a duplicate queued id makes Dictionary.Add throw
        // ArgumentException.
        if (deleteCheck)
        {
            _RemoveAnimation(anim.id);
        }
        
        toAddAnimations.Add(anim.id, anim);

        if (parentAnim != null)
        {
            // The new animation is only recorded on the parent. It is still queued and updated
            // independently, like any other animation.
            parentAnim.attachedAnimations.Add(anim);
        }
    }

	/// <summary>
	/// With toAdd true (the default) a queued, not-yet-active entry with this id is discarded too.
	/// Only the loop's cleanup passes false.
	/// </summary>
	private void _RemoveAnimation(string id, bool toAdd = true)
	{
		animations.Remove(id);
        if(toAdd)
        {
            toAddAnimations.Remove(id);
        }
	}

	private void _SetTimeLeft(string id, float timeLeft)
	{
	    var anim = _GetAnimation(id);
	    if (anim != null)
	    {
	        anim.SetTimeLeft(timeLeft);
	    }
	}

    /// <summary>
    /// Active entries take precedence over queued ones with the same id. All callers in this class
    /// use the default, so queued animations can be found as well.
    /// </summary>
    private CoroutineAnimationBase _GetAnimation(string id, bool toAdd = true)
    {
        if (animations.ContainsKey(id))
        {
            return animations[id];
        }

        if (toAdd)
        {
            if (toAddAnimations.ContainsKey(id))
            {
                return toAddAnimations[id];
            }
        }

        return null;
    }

    private void _SetPingpong(string id, bool pingpong)
    {
        var anim = _GetAnimation(id);
        if (anim != null)
        {
            // Only sets the flag; what pingpong does over time is decided by the animation's base
            // class, which calls the Pingpong overrides below.
            anim.pingpong = pingpong;
        }
    }
}

namespace JalroVan.CoAnimator
{
    /// <summary>
    /// Waits out its duration on a zero-delay linear timeline, then calls callback once. The
    /// scheduler drops it at the end of the pass in which it completes.
    /// </summary>
    public class CallbackAnimation : CoroutineAnimationBase
    {
        public Action callback
        {
            get;
            protected set;
        }

        public CallbackAnimation(string id, Action callback, float duration, bool useUnscaledDeltaTime, UnityEngine.Object objectReference = null)
            : base(id, objectReference, 0, duration, useUnscaledDeltaTime, Ease.Linear)
        {
            this.callback = callback;
        } 

        internal override void Update()
        {
            base.Update();

            if (completed)
            {
                // Runs on the same Update in which the base marks completion, so the callback
                // happens inside the scheduler pass, before the entry is removed.
                callback();
            }
        }

        /// <summary>
        /// A plain delayed callback has nothing to reverse, so pingpong requests are only logged.
        /// </summary>
        protected override void Pingpong()
        {
            Debug.LogWarning("Attempting to pingpong a DelayCallbackAnimation! Nothing will happen.");
        }
    }

    public class EndOfFrameCallbackAnimation : CoroutineAnimationBase
    {
        /// <summary>
        /// Guards the callback: the scheduler restarts CustomCoroutine on every pass while this
        /// stays registered, and later starts exit at once.
        /// </summary>
        private bool calledBack;
        public Action callback
        {
            get;
            protected set;
        }

        public EndOfFrameCallbackAnimation(string id, Action callback, UnityEngine.Object objectReference = null)
            : base(id, objectReference, 0, 0, true, Ease.Linear)
        {
            this.callback = callback;
            requiresCustomCoroutine = true;
        }

        protected override void Pingpong()
        {

        }

        internal override IEnumerator CustomCoroutine()
        {
            if (calledBack)
            {
                yield break;
            }

            // Set before yielding, so a start on the next pass exits even while the first
            // coroutine is still waiting.
            calledBack = true;
            yield return new WaitForEndOfFrame();
            // CancelAnimation may have fired between queuing and the end of the frame; in that
            // case the callback is skipped.
            if (cancelled)
            {
                yield break;
            }
            callback();
            // Completion is set only here, so the scheduler removes this entry on the first pass
            // after the callback has run.
            completed = true;
        }
    }

    public class FloatLerpAnimation : CoroutineAnimationBase
    {
        public Func<float> getter
        {
            get;
            protected set;
        }
        public Action<float> setter
        {
            get;
            protected set;
        }

        public float toValue
        {
            get;
            protected set;
        }

        public float initalValue
        {
            get;
            protected set;
        }

        public FloatLerpAnimation(string id, Func<float> getter, Action<float> setter, float toValue, float initialDelay, float duration, bool useUnscaledDeltaTime, Ease easing, UnityEngine.Object objectReference = null)
            : base(id, objectReference, initialDelay, duration, useUnscaledDeltaTime, easing)
        {
            this.getter = getter;
            this.setter = setter;
            this.toValue = toValue;
        }

        /// <summary>
        /// Captures the start value when the base reports the animation started, not at
        /// construction, so a delayed tween begins from the property's value at that moment.
        /// </summary>
        internal override void Started()
        {
            initalValue = getter();
        }

        internal override void Update()
        {
            base.Update();

            // Nothing is written during the initial delay or after completion.
            if (completed || !started)
            {
                return;
            }
            
            // Mathf.Lerp clamps t to 0..1, so overshooting eases such as EaseInOutBack are cut
            // off. From 0 to 10, a curved progress of 1.1 yields 10, where the Vector3 version
            // would yield 11.
            setter(Mathf.Lerp(initalValue, toValue, GetCurvedProgress()));
        }

        protected override void Pingpong()
        {
            // Swaps the endpoints, so the next run goes back toward the original start.
            var temp = initalValue;
            initalValue = toValue;
            toValue = temp;
        }
    }

    public class ColorLerpAnimation : CoroutineAnimationBase
    {
        public Func<Color> getter
        {
            get;
            protected set;
        }
        public Action<Color> setter
        {
            get;
            protected set;
        }

        public Color toValue
        {
            get;
            protected set;
        }

        public Color initalValue
        {
            get;
            protected set;
        }

        public ColorLerpAnimation(string id, Func<Color> getter, Action<Color> setter, Color toValue, float initialDelay, float duration, bool useUnscaledDeltaTime, Ease easing, UnityEngine.Object objectReference = null)
            : base(id, objectReference, initialDelay, duration, useUnscaledDeltaTime, easing)
        {
            this.getter = getter;
            this.setter = setter;
            this.toValue = toValue;
        }

        internal override void Started()
        {
            initalValue = getter();
        }

        internal override void Update()
        {
            base.Update();

            if (completed || !started)
            {
                return;
            }

            // Color.Lerp also clamps t, so back-style eases stop at the endpoints instead of
            // overshooting.
            setter(Color.Lerp(initalValue, toValue, GetCurvedProgress()));
        }

        protected override void Pingpong()
        {
            var temp = initalValue;
            initalValue = toValue;
            toValue = temp;
        }
    }

    public class Vector3LerpAnimation : CoroutineAnimationBase
    {
        public Func<Vector3> getter
        {
            get;
            protected set;
        }
        public Action<Vector3> setter
        {
            get;
            protected set;
        }

        public Vector3 toValue
        {
            get;
            protected set;
        }

        public Vector3 initalValue
        {
            get;
            protected set;
        }

        /// <summary>
        /// When set, the target is read on every update instead of from toValue. Pingpong clears
        /// it.
        /// </summary>
        private Func<Vector3> toValueGetter;

        public Vector3LerpAnimation(string id, Func<Vector3> getter, Action<Vector3> setter, Vector3 toValue, float initialDelay, float duration, bool useUnscaledDeltaTime, Ease easing, UnityEngine.Object objectReference = null)
            : base(id, objectReference, initialDelay, duration, useUnscaledDeltaTime, easing)
        {
            this.getter = getter;
            this.setter = setter;
            this.toValue = toValue;
        }

        public Vector3LerpAnimation(string id, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3> toValueGetter, float initialDelay, float duration, bool useUnscaledDeltaTime, Ease easing, UnityEngine.Object objectReference = null)
            : base(id, objectReference, initialDelay, duration, useUnscaledDeltaTime, easing)
        {
            this.getter = getter;
            this.setter = setter;
            this.toValueGetter = toValueGetter;
        }

        internal override void Started()
        {
            initalValue = getter();
        }

        internal override void Update()
        {
            base.Update();

            if (completed || !started)
            {
                return;
            }
            // A live target from toValueGetter takes precedence over the fixed toValue.
            var to = toValueGetter == null ? toValue : toValueGetter();

            // LerpUnclamped lets overshooting eases go past the target: from (0,0,0) toward
            // (10,0,0), a progress of 1.1 gives (11,0,0).
            setter(Vector3.LerpUnclamped(initalValue, to, GetCurvedProgress()));
        }

        protected override void Pingpong()
        {
            var temp = initalValue;
            // Freezes the live target's current position as the new start; the old start becomes
            // the fixed end.
            initalValue = toValueGetter == null ? toValue : toValueGetter();
            toValue = temp;
            toValueGetter = null;
        }
    }

    public class QuaternionLerpAnimation : CoroutineAnimationBase
    {
        public Func<Quaternion> getter
        {
            get;
            protected set;
        }
        public Action<Quaternion> setter
        {
            get;
            protected set;
        }

        public Quaternion toValue
        {
            get;
            protected set;
        }

        public Quaternion initalValue
        {
            get;
            protected set;
        }

        public QuaternionLerpAnimation(string id, Func<Quaternion> getter, Action<Quaternion> setter, Quaternion toValue, float initialDelay, float duration, bool useUnscaledDeltaTime, Ease easing, UnityEngine.Object objectReference = null)
            : base(id, objectReference, initialDelay, duration, useUnscaledDeltaTime, easing)
        {
            this.getter = getter;
            this.setter = setter;
            this.toValue = toValue;
        }

        internal override void Started()
        {
            initalValue = getter();
        }

        internal override void Update()
        {
            base.Update();

            if (completed || !started)
            {
                return;
            }

            // Unclamped as well, so back-style eases rotate past the target orientation before
            // settling.
            setter(Quaternion.LerpUnclamped(initalValue, toValue, GetCurvedProgress()));
        }

        protected override void Pingpong()
        {
            var temp = initalValue;
            initalValue = toValue;
            toValue = temp;
        }
    }

    /// <summary>
    /// Passes the eased progress straight to callback, so the caller decides what to drive with it.
    /// </summary>
    public class CoroutineAnimation : CoroutineAnimationBase
    {

        public Action<float> callback
        {
            get;
            protected set;
        }

        public CoroutineAnimation(string id, Action<float> callback, float initalDelay, float duration, bool useUnscaledDeltaTime, Ease easing, UnityEngine.Object objectReference = null)
            : base(id, objectReference, initalDelay, duration, useUnscaledDeltaTime, easing)
        {
            this.callback = callback;
            this.useUnscaledDeltaTime = useUnscaledDeltaTime;
        }

        internal override void Update()
        {
            base.Update();

            if (completed || !started)
            {
                return;
            }
            // While pingponging the value is mirrored: a curved progress of 0.25 is reported as
            // 0.75, so the callback sees the motion run backward.
            callback(pingponging ? 1 - GetCurvedProgress() : GetCurvedProgress());
        }

        private bool pingponging;

        protected override void Pingpong()
        {
            // Toggles on each reversal, so every second pingpong restores the forward direction.
            pingponging = !pingponging;
        }
    }
}
