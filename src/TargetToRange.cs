/*
 * Range table by level. GetRandomValue draws between the bounds and gives 0 below the first
 * target, because the default MinMax is 0 to 0.
 */
using UnityEngine;

public class TargetToRange : TargetTable<MinMax> {
    public void Add(int target, float min, float max) {
        Put(target, new MinMax() { min = min, max = max });
    }

    public MinMax GetRange(int target) {
        return Lookup(target);
    }

    public float GetRandomValue(int target) {
        MinMax range = GetRange(target);
        return Random.Range(range.min, range.max);
    }
}
