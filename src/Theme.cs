/*
 * Holds one prototype Line per line type; Scene.Load fills every field.
 */
using UnityEngine;

public class Theme : MonoBehaviour {
    public Line breaker, blinkerBreakBounce, doubleBreaker, blinkerBreakDeath, speeder, shield;
    public Line killer, arm, bouncer, blinkerDeathBounce, colorSwitcher;
}
