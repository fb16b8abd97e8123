/*
 * Gives a GameObject and every descendant, active or not, the layer index that the name maps to.
 */
using UnityEngine;

public static class Utilities
{
    public static void SetLayerRecursively(GameObject _gameObject, string _layerName)
    {
        _gameObject.layer = LayerMask.NameToLayer(_layerName);

        foreach (Transform child in _gameObject.transform)
        {
            SetLayerRecursively(child.gameObject, _layerName);
        }
    }
}
