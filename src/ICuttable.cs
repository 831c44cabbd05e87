/*
 * Base component that Line forwards its Cut call to.
 */
using UnityEngine;

public abstract class ICuttable : MonoBehaviour
{
    public abstract void Cut();
}
