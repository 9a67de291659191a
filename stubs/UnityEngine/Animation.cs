// Stand-in of the Unity engine: animators, controllers, clips and the legacy Animation, remembering what the code sets (nothing moves).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		/// <summary>Seconds; set by whoever makes the clip.</summary>
		public float length { get; set; }
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		/// <summary>Stand-in only: the parameters the controller declares, set by whoever makes it (the editor's part in Unity).</summary>
		public virtual AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>The overridden controller's parameters.</summary>
		public override AnimatorControllerParameter[] parameters
		{
			get { return runtimeAnimatorController != null ? runtimeAnimatorController.parameters : new AnimatorControllerParameter[0]; }
			set { }
		}

		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip clip;
				return overrides.TryGetValue(name, out clip) ? clip : null;
			}
			set
			{
				overrides[name] = value;
			}
		}
	}

	public struct AnimatorStateInfo
	{
	}

	public sealed class Animator : Behaviour
	{
		// Parameter values live while playing; a copy of the object starts without them.
		[NonSerialized] private readonly HashSet<string> triggers = new HashSet<string>();
		[NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		[field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public bool isInitialized { get { return true; } }

		/// <summary>The parameters of the controller (none without one).</summary>
		public AnimatorControllerParameter[] parameters
		{
			get { return runtimeAnimatorController != null ? (AnimatorControllerParameter[])runtimeAnimatorController.parameters.Clone() : new AnimatorControllerParameter[0]; }
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		/// <summary>A bool, or, as in Unity, a trigger that is set and not yet reset (nothing here consumes triggers).</summary>
		public bool GetBool(string name)
		{
			bool value;
			if (triggers.Contains(name))
				return true;
			return bools.TryGetValue(name, out value) && value;
		}

		// Nothing reads integer or float parameters here, so they are not kept.
		public void SetInteger(string name, int value)
		{
		}

		public void SetFloat(string name, float value)
		{
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public sealed class Animation : Behaviour
	{
		public bool Play()
		{
			return true;
		}

		public void Stop()
		{
		}
	}
}
