/*
 * Serializable holder for a hue shift, saturation multiplier and brightness offset.
 */
using System;

[Serializable]
public class HSB {

  public float HueShift;

  public float SaturationMultiply;

  public float BrightnessAdd;

}
