/*
 * Holds an achievement's milestone and Id; completion is a PlayerPrefs flag keyed by the
 * platform-based id.
 */
using UnityApp.Foundation;

[System.Serializable]
public class Achievement  
{
    [UnityEngine.SerializeField]
    private int milestone;

    [UnityEngine.SerializeField]
    private Id id;

    public bool expanded;

    public string GetId()
    {
        return id.GetPlatformBasedId ();
    }

    public Id GetID()
    {
        return id;
    }

    public int GetMilestone()
    {
        return milestone;
    }

    public void SetMilestone(int milestone)
    {
        this.milestone = milestone;
    }

    /// <summary>
    /// Returns false only when the milestone matches and the flag is 0 or unset; any other
    /// milestone reports true.
    /// </summary>
    public bool IsCompleted(int milestone)
    {
        return this.milestone == milestone && UnityEngine.PlayerPrefs.GetInt(GetId()) == 0? false : true;
    }

    public void Complete()
    {
        UnityEngine.PlayerPrefs.SetInt (GetId (), 1);
    }
}
