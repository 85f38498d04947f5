/*
 * Gives subclasses the scene's T instance, located with FindObjectOfType on first access and then
 * cached.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T self
    {
        get
        {
            if (_self == null)
            {
                _self = FindObjectOfType<T>();
            }
            return _self;
        }
    }
    private static T _self;
}
