using System;
using DG.Tweening;
using UnityEngine;

public class BattleGem : MonoBehaviour
{
    /// <summary>
    /// Flight time scales with distance at 0.05s per unit, so a 20-unit flight lasts 1s. The
    /// callback runs after the gem is hidden.
    /// </summary>
    public void Spawn (Action gemCallback)
    {
        var dest = BattleManager.I.battleUI.apIconWorldPos;
        const float durationPerUnit = 0.05f;
            
        Vector3[] path =
        {
            transform.position,
            transform.position + new Vector3(0,UnityEngine.Random.Range(-1f,-2f),0),        // this creates a nice 'drag down' motion
            dest + new Vector3(0,UnityEngine.Random.Range(1f,2f),0),        // this creates a nice 'drag down' motion
            dest
        };
        // The random offsets come from Vector3 values built in 3D, and flattening z keeps the
        // curve on the sprite plane.
        path[1].z = path[0].z;    // don't arc along z
        path[2].z = path[0].z;    // don't arc along z
        path[3].z = path[0].z;    // don't arc along z
            
        var distance = Vector3.Distance(path[0], path[3]);

        transform.DOPath(path, durationPerUnit * distance, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(() =>
        {
            gameObject.SetActive(false);
            gemCallback();
        });
            
    }
}
