/*
 * Names two curve kinds, each pinned to a fixed integer value.
 */
using UnityEngine;

namespace DraneVio {
public enum CurveEnum {
    EaseInOut = 1334458179,
    JumpAppear = -1954608363
}
}
