/*
 * Destroys its game object timeToDestroy seconds after Start.
 */
using UnityEngine;

public class DestroyAfterAfewSeconds : MonoBehaviour
{
    [SerializeField] private float timeToDestroy;

    private void Start()
    {
        Invoke("DestroyMe", timeToDestroy);
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }
}
