/*
 * Serialized leaderboard wrapping an Id; GetId resolves the platform-based identifier from it.
 */
using UnityEngine;
using UnityApp.Foundation;

[System.Serializable]
public class Leaderboard  
{
    [SerializeField]
    private Id id = new Id();

    public bool expanded;

    public string GetId ()
    {
        return id.GetPlatformBasedId ();
    }

    public Id GetID()
    {
        return id;
    }
}
