/*
 * Arm cut target. Awake finds the "Arm" child and three debris renderers by name, Cut hides that
 * child, and start and end give world positions from transforms set in the Inspector.
 */
using UnityEngine;

public class LineArm : ICuttable {
    
	public void Awake() {
        arm = transform.FindChild("Arm");
        debris = new SpriteRenderer[3];
        // If a named child is missing, FindChild returns null and the GetComponent call throws.
        debris[0] = transform.FindChild("Debris1").GetComponent<SpriteRenderer>();
        debris[1] = transform.FindChild("Debris2").GetComponent<SpriteRenderer>();
        debris[2] = transform.FindChild("Debris3").GetComponent<SpriteRenderer>();
    }
	
	public Vector3 GetStart() {
        return start.position;
    }

    public Vector3 GetEnd() {
        return end.position;
    }

    public SpriteRenderer[] GetParts() {
        return debris;
    }

    public void Kill() {
        // Only the Arm child is deactivated; the debris renderers and this object stay active.
        arm.gameObject.SetActive(false);
    }

    public override void Cut() {
        Kill();
    }

    public Transform start, end;

    private Transform arm;
    private SpriteRenderer[] debris;
}
