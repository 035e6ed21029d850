/*
 * Points the sibling Canvas at the main camera on Awake.
 */
using UnityEngine;

public class PopupCameraAssigner : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
    }
}
