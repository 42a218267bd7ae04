// Plain stand-in for the UniRate rating-prompt library, written for this project's scripts; not that
// library's code. LogEvent counts the significant events the scripts log and prints each one; at the
// threshold (1, since the scripts log only significant events) it prints that it would ask the player
// for a rating, once. No dialog is shown. Like the library it lives on its own GameObject, so a new
// scene starts a new count.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    public int eventsUntilPrompt = 1;

    private static UniRate instance;
    private int eventCount;
    private bool prompted;

    public static UniRate Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("UniRate").AddComponent<UniRate>();
            }
            return instance;
        }
    }

    public void LogEvent(bool canPromptForRating)
    {
        eventCount++;
        Debug.Log("UniRate: event " + eventCount);
        if (canPromptForRating && !prompted && eventCount >= eventsUntilPrompt)
        {
            prompted = true;
            Debug.Log("UniRate: would ask the player for a rating now");
        }
    }
}
