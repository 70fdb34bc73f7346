/*
 * Shows its object at start only if the player owns the configured item.
 */
using UnityEngine;

public class ShowIfItem : MonoBehaviour
{
    [SerializeField] ItemData item;

    void Start(){
        gameObject.SetActive(PlayerData.instance.ContainsItem(item));
    }
}
