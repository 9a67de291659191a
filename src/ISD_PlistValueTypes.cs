/*
 * Plist value kinds with implicit values 0 to 5, with String as the default.
 */
using UnityEngine;
using System;

public enum ISD_PlistValueTypes : int
{
    String,
    Integer,
    Float,
    Boolean,
    Array,
    Dictionary
}
