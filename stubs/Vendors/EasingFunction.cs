// Stand-in for the community EasingFunction script: the standard easing curves over the project's Ease enum.
using System;

public static class EasingFunction
{
	/// <summary>
	/// Eases from start s to end e; v is the progress, 0 at s and 1 at e.
	/// </summary>
	public delegate float Function(float s, float e, float v);

	public static Function GetEasingFunction(Ease ease)
	{
		Func<float, float> curve = GetCurve(ease);
		return (s, e, v) => s + (e - s) * curve(v);
	}

	// Each curve maps progress t to eased progress, 0 at t = 0 and 1 at t = 1.
	private static Func<float, float> GetCurve(Ease ease)
	{
		switch (ease)
		{
			case Ease.EaseInQuad: return t => In(t, 2);
			case Ease.EaseOutQuad: return t => Out(t, 2);
			case Ease.EaseInOutQuad: return t => InOut(t, 2);
			case Ease.EaseInCubic: return t => In(t, 3);
			case Ease.EaseOutCubic: return t => Out(t, 3);
			case Ease.EaseInOutCubic: return t => InOut(t, 3);
			case Ease.EaseInQuart: return t => In(t, 4);
			case Ease.EaseOutQuart: return t => Out(t, 4);
			case Ease.EaseInOutQuart: return t => InOut(t, 4);
			case Ease.EaseInQuint: return t => In(t, 5);
			case Ease.EaseOutQuint: return t => Out(t, 5);
			case Ease.EaseInOutQuint: return t => InOut(t, 5);
			case Ease.EaseInSine: return t => 1f - MathF.Cos(t * MathF.PI / 2f);
			case Ease.EaseOutSine: return t => MathF.Sin(t * MathF.PI / 2f);
			case Ease.EaseInOutSine: return t => (1f - MathF.Cos(t * MathF.PI)) / 2f;
			case Ease.EaseInExpo: return ExpoIn;
			case Ease.EaseOutExpo: return t => 1f - ExpoIn(1f - t);
			case Ease.EaseInOutExpo: return t => t < 0.5f ? ExpoIn(2f * t) / 2f : 1f - ExpoIn(2f - 2f * t) / 2f;
			case Ease.EaseInCirc: return CircIn;
			case Ease.EaseOutCirc: return t => 1f - CircIn(1f - t);
			case Ease.EaseInOutCirc: return t => t < 0.5f ? CircIn(2f * t) / 2f : 1f - CircIn(2f - 2f * t) / 2f;
			case Ease.Linear: return t => t;
			case Ease.Spring: return Spring;
			case Ease.EaseInBounce: return t => 1f - BounceOut(1f - t);
			case Ease.EaseOutBounce: return BounceOut;
			case Ease.EaseInOutBounce: return t => t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
			case Ease.EaseInBack: return t => BackIn(t, BackOvershoot);
			case Ease.EaseOutBack: return t => 1f - BackIn(1f - t, BackOvershoot);
			case Ease.EaseInOutBack: return t => t < 0.5f ? BackIn(2f * t, BackOvershootInOut) / 2f : 1f - BackIn(2f - 2f * t, BackOvershootInOut) / 2f;
			case Ease.EaseInElastic: return ElasticIn;
			case Ease.EaseOutElastic: return t => 1f - ElasticIn(1f - t);
			case Ease.EaseInOutElastic: return t => t < 0.5f ? ElasticIn(2f * t) / 2f : 1f - ElasticIn(2f - 2f * t) / 2f;
		}
		throw new ArgumentOutOfRangeException("ease", ease, null);
	}

	// Back curves dip below 0 by about 10% (InOut: the same dip on each half).
	private const float BackOvershoot = 1.70158f;
	private const float BackOvershootInOut = BackOvershoot * 1.525f;

	// Power curves: t^p, its mirror, and the two halves joined at t = 0.5.
	private static float In(float t, int p)
	{
		return MathF.Pow(t, p);
	}

	private static float Out(float t, int p)
	{
		return 1f - MathF.Pow(1f - t, p);
	}

	private static float InOut(float t, int p)
	{
		return t < 0.5f ? MathF.Pow(2f * t, p) / 2f : 1f - MathF.Pow(2f - 2f * t, p) / 2f;
	}

	// 2^(10(t - 1)), pinned to exactly 0 at t = 0.
	private static float ExpoIn(float t)
	{
		return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
	}

	// A quarter circle: 1 - sqrt(1 - t^2).
	private static float CircIn(float t)
	{
		return 1f - MathF.Sqrt(1f - t * t);
	}

	// Cubic that starts by pulling back: (k + 1) t^3 - k t^2.
	private static float BackIn(float t, float k)
	{
		return (k + 1f) * t * t * t - k * t * t;
	}

	// A sine wave of period 0.3 under a 2^(10(t - 1)) envelope, ending at exactly 1 at t = 1.
	private static float ElasticIn(float t)
	{
		if (t <= 0f)
		{
			return 0f;
		}
		if (t >= 1f)
		{
			return 1f;
		}
		return -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * (2f * MathF.PI / 3f));
	}

	// A ball dropped from 1 bouncing on 1: four parabolic arcs, each rebound a quarter of the
	// height of the one before.
	private static float BounceOut(float t)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d)
		{
			return n * t * t;
		}
		if (t < 2f / d)
		{
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if (t < 2.5f / d)
		{
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	// A damped spring: overshoots the end, swings back and settles on exactly 1 at t = 1
	// (cos(4.5 pi) is 0).
	private static float Spring(float t)
	{
		return 1f - MathF.Cos(4.5f * MathF.PI * t) * MathF.Exp(-6f * t);
	}
}
