/*
 * Builds the next run of line segments for standard mode, with chances and lengths read from
 * LevelValuesStdMode tables keyed by the level target. Generate alternates between two kinds of
 * run. When there are no lines or the last line is not breakable, it emits a run of breakable
 * pieces and sets lengthToNextBreak. Otherwise it emits bounce and death pieces, sometimes led by
 * an arm, until their total length reaches that value. A shield is generated at most once until
 * OnDeathOrLevelUp clears the flag. Successive arms alternate facing by the parity of
 * totalArmCount, which Awake starts at 0 or 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelGenerator : MonoBehaviour {
    public void Awake() {
        totalArmCount = Random.Range(0, 2);
        shieldGenerated = false;
    }
    public List<Line> Generate(int target, int currentScore, List<Line> currentLines, Game.GameState gameState) {
        // The first call always sees no lines, so GenerateBreaks sets lengthToNextBreak before any
        // bounce and death run is sized.
        if (currentLines.Count == 0 || !currentLines[currentLines.Count-1].Breakable()) {
            return GenerateBreaks(target, currentScore);
        }
        else {
            return GenerateBounceAndReds(target, currentLines, gameState);
        }
    }


    private List<Line> GenerateBounceAndReds(int target, List<Line> currentLines, Game.GameState gameState) {
        List<TypeAndLength> newRoot = new List<TypeAndLength>();
        float rootLength = 0f;
        bool insertedDeath = false;
        // The last piece can overshoot the goal. For example, with 10 needed and 8 reached, a
        // 4-long piece ends the run at 12.
        while (rootLength < lengthToNextBreak) {
            LineType current;
            if (newRoot.Count == 0) {

                // This scans backward from the newest line. It sums breakable lengths until the
                // first non-breakable line, then sums non-breakable lengths until a breakable line
                // appears again. For [B2, N1, N3, B4, B1], the breakable sum is 5, the
                // non-breakable sum is 4, and the scan stops at B2.
                float brakableLength = 0f;
                float nonBrakableLength = 0f;
                bool checkedFirstNonBrakable = false;
                bool foundBrakable = false;
                for (int i = currentLines.Count-1; i >= 0 && !foundBrakable; i--) {
                    if (!currentLines[i].Breakable() && !checkedFirstNonBrakable) {
                        checkedFirstNonBrakable = true;
                    }
                    if (!checkedFirstNonBrakable && currentLines[i].Breakable()) {
                        brakableLength += currentLines[i].transform.localScale.y;
                    }
                    else if (!currentLines[i].Breakable()) {
                        nonBrakableLength += currentLines[i].transform.localScale.y;
                    }
                    else {
                        foundBrakable = true;
                    }
                }

                // An arm needs the Play state, a long enough breakable run just behind it, and a
                // short enough gap before that run. Here && short-circuits, but the chance is
                // rolled before the length checks.
                if (gameState == Game.GameState.Play && LevelValuesStdMode.chanceOfArm.GetRandomBool(target) && brakableLength >= LevelValuesStdMode.minBrakableLengthBeforeArm.GetValue(target) && nonBrakableLength <= LevelValuesStdMode.maxNonBreakableLengthBeforeBreakableBeforeArm.GetValue(target)) {
                    // The arm gets length 0 and is never rescaled below. A death piece is forced
                    // right after it in the same pass.
                    newRoot.Add(new TypeAndLength(LineType.arm, 0f));
                    current = LineType.death;
                    insertedDeath = true;
                }
                else {
                    current = (LevelValuesStdMode.chanceOfDeath.GetRandomBool(target)) ? LineType.death : LineType.bounce;
                }
            }
            else {
                LineType lastInserted = newRoot[newRoot.Count-1].type;
                // The last entry is never the arm, because a death is always added in the same
                // pass as the arm.
                bool keepSame = (lastInserted == LineType.death) ? LevelValuesStdMode.chanceOfDeathRepeat.GetRandomBool(target) : LevelValuesStdMode.chanceOfBounceRepeat.GetRandomBool(target);
                current = (keepSame) ? lastInserted : GetOtherNonWhite(lastInserted);
                if (insertedDeath) {
                    if (current == LineType.death) {
                        // This sums every entry after the arm at index 0. The flag is cleared at
                        // the first non-death piece, so these are all deaths. The cap is checked
                        // before adding, so one more piece can push the total past it.
                        float totalDeathLengthAfterArm = 0f;
                        for (int i = 1; i < newRoot.Count; i++) {
                            totalDeathLengthAfterArm += newRoot[i].length;
                        }
                        if (totalDeathLengthAfterArm >= LevelValuesStdMode.maxDeathAfterArm.GetValue(target)) {
                            current = LineType.bounce;
                        }
                    }
                    if (current != LineType.death)
                        insertedDeath = false;
                }
            }

            float currentLength = (current == LineType.death) ? LevelValuesStdMode.lengthOfDeath.GetRandomValue(target) : LevelValuesStdMode.lengthOfBounce.GetRandomValue(target);
            newRoot.Add(new TypeAndLength(current, currentLength));
            rootLength += currentLength;
        }
        // Each run of consecutive bounces becomes blinking death-bounces when its total length is
        // in range and the chance passes. Setting i = end skips the rest of the run.
        for (int i = 0; i < newRoot.Count; i++) {
            if (newRoot[i].type == LineType.bounce) {
                int start = i;
                int end = 0;
                float length = 0f;
                for (int j = i; j < newRoot.Count; j++) {
                    if (newRoot[j].type == LineType.bounce) {
                        end = j;
                        length += newRoot[j].length;
                    }
                    else
                        break;
                }
                MinMax allowedLength = LevelValuesStdMode.allowedDeathBounceLength.GetRange(target);
                if (length >= allowedLength.min && length <= allowedLength.max && LevelValuesStdMode.chanceOfDeathBounce.GetRandomBool(target)) {
                    for (int j = start; j <= end; j++) {
                        newRoot[j].type = LineType.blinkDeathBounce;
                    }
                }
                i = end;
            }
        }
        List<Line> output = new List<Line>();
        foreach (TypeAndLength typeAndLength in newRoot) {
            Line line = Instantiate(TypeToPrototype(typeAndLength.type), gameWorld);
            if (typeAndLength.type != LineType.arm)
                line.transform.localScale = new Vector3(1f, typeAndLength.length, 1f);
            if (typeAndLength.type == LineType.arm) {
                // Parity alternates arm facing. For example, with a start of 1, the first arm is
                // turned 180° and the next is not.
                if (totalArmCount % 2 == 1) {
                    line.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                }
                totalArmCount++;
            }

            output.Add(line);
        }
            
        return output;
    }

    private List<Line> GenerateBreaks(int target, int currentScore) {
        bool complete = false;
        float currentLength = 0f;
        List<float> breaks = new List<float>();
        while (!complete) {
            // The first break is always added. Each later one needs the repeat chance minus
            // (count-1) times the reduction to exceed a random int from 0 to 98. For example, with
            // 80 and 20, the second break needs 80 > r and the third needs 60 > r. Once the value
            // drops to 0 or below, the loop ends.
            if (breaks.Count == 0 || LevelValuesStdMode.chanceOfBreakRepeat.GetPercent(target) - (breaks.Count-1)*LevelValuesStdMode.repeatBreakReduction.GetPercent(target) > Random.Range(0, 99)) {
                float breakLength = LevelValuesStdMode.lengthOfBreak.GetRandomValue(target);
                breaks.Add(breakLength);
                currentLength += breakLength;
            }
            else {
                complete = true;
            }
        }
        Line toSpawn = theme.breaker;
        MinMax speedMinMax = LevelValuesStdMode.allowedSpeedLength.GetRange(target);
        MinMax doubleMinMax = LevelValuesStdMode.allowedDoubleBreakLength.GetRange(target);
        MinMax bounceMinMax = LevelValuesStdMode.allowedBreakBounceLength.GetRange(target);
        MinMax deathMinMax = LevelValuesStdMode.allowedBreakDeathLength.GetRange(target);

        // The options are tried in order: bounce-blinker, double, death-blinker, speeder, then
        // shield. The first one whose length is in range and whose roll succeeds wins; otherwise a
        // plain breaker is used. A roll happens only if its range check passes.
        if (currentLength >= bounceMinMax.min && currentLength <= bounceMinMax.max && LevelValuesStdMode.chanceOfBreakBounce.GetRandomBool(target)) {
            toSpawn = theme.blinkerBreakBounce;
        }
        else if (currentLength >= doubleMinMax.min && currentLength <= doubleMinMax.max && LevelValuesStdMode.chanceOfDoubleBreak.GetRandomBool(target)) {
            toSpawn = theme.doubleBreaker;
        }
        else if (currentLength >= deathMinMax.min && currentLength <= deathMinMax.max && LevelValuesStdMode.chanceOfBreakDeath.GetRandomBool(target)) {
            toSpawn = theme.blinkerBreakDeath;
        }
        else if (currentLength >= speedMinMax.min && currentLength <= speedMinMax.max && LevelValuesStdMode.chanceOfSpeed.GetRandomBool(target)) {
            toSpawn = theme.speeder;
        }
        else if (currentScore <= target * 0.6f && !shieldGenerated && LevelValuesStdMode.chanceOfShield.GetRandomBool(target)) {
            toSpawn = theme.shield;
            breaks = new List<float>() { LevelValuesStdMode.allowedShieldLength.GetRandomValue(target) };
            shieldGenerated = true;
        }
        

        List<Line> output = new List<Line>();
        foreach (float breakLength in breaks) {
            Line line = Instantiate(toSpawn, gameWorld);
            line.transform.localScale = new Vector3(1f, breakLength, 1f);
            output.Add(line);
        }
        // This sets the length that the next bounce and death run must reach.
        lengthToNextBreak = LevelValuesStdMode.lengthToNextBreak.GetRandomValue(target);
        return output;
    }

    public float GetTimeScale(int target) {
        return LevelValuesStdMode.timeScale.GetValue(target);
    }

    public Line GetDeath() {
        return Instantiate(theme.killer, gameWorld);
    }


    LineType GetOtherNonWhite(LineType type) {
        // This is only called with death or bounce, so it swaps one for the other.
        return (type == LineType.death) ? LineType.bounce : LineType.death;
    }

    public void OnDeathOrLevelUp() {
        // Clears the once-per-cycle limit so another shield can appear.
        shieldGenerated = false;
    }

    Line TypeToPrototype(LineType t) {
        Line toReturn = null;
        switch(t) {
            case LineType.arm:
                toReturn = theme.arm;
                break;
            case LineType.bounce:
                toReturn = theme.bouncer;
                break;
            case LineType.death:
                toReturn = theme.killer;
                break;
            case LineType.speed:
                toReturn = theme.speeder;
                break;
            case LineType.blinkDeathBounce:
                toReturn = theme.blinkerDeathBounce;
                break;
            case LineType.blinkBreakDeath:
                toReturn = theme.blinkerBreakDeath;
                break;
            case LineType.blinkBreakBounce:
                toReturn = theme.blinkerBreakBounce;
                break;
            case LineType.colorSwitch:
                toReturn = theme.colorSwitcher;
                break;
            case LineType.shield:
                toReturn = theme.shield;
                break;
            // Types without a case, such as doubleBreak, fall back to the plain breaker prototype.
            default:
                toReturn = theme.breaker;
                break;

        }
        return toReturn;
    }

    public Theme theme;
    public Transform gameWorld;

    private float lengthToNextBreak;
    /// <summary>
    /// Only its parity matters; each arm placed adds one.
    /// </summary>
    private float totalArmCount;
    private bool shieldGenerated;
}

/// <summary>
/// It is a mutable class so the blink pass can change an entry's type in place within the list.
/// </summary>
public class TypeAndLength {
    public float length;
    public LineType type;

    public TypeAndLength(LineType t, float l) {
        length = l;
        type = t;
    }
}
