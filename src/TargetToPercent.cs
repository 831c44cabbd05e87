/*
 * Percent table by level. GetRandomBool draws 0 to 99, so 0 percent never returns true and 100
 * always does.
 */
using UnityEngine;

public class TargetToPercent : TargetTable<float> {
    public void Add(int target, float percent) {
        Put(target, percent);
    }

    public float GetPercent(int target) {
        return Lookup(target);
    }

    public bool GetRandomBool(int target) {
        return Random.Range(0, 100) < GetPercent(target);
    }
}
