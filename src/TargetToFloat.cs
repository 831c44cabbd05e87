/// <summary>
/// Float table by level target; reads 0 below the first target.
/// </summary>
public class TargetToFloat : TargetTable<float> {
    public void Add(int target, float value) {
        Put(target, value);
    }

    public float GetValue(int target) {
        return Lookup(target);
    }
}
