/*
 * Each LateUpdate, checks every registered node's viewErea rectangle against the viewport's world
 * rectangle and calls the node's Active with whether the two overlap. Nodes are added through
 * AddNode and taken out through RemoveNode, and Instance finds the scene object on first use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 見えている範囲に入っている UIObjeCheckNode だけ本体を表示する
/// </summary>
public class UIObjeCheck : MonoBehaviour
{
    private static UIObjeCheck instance;

    /// <summary>シーンにあるもの</summary>
    public static UIObjeCheck Instance
    {
        get
        {
            if (instance == null)
            {
                // The result is cached. A destroyed object compares equal to null in Unity, so in
                // that case the scene is searched again.
                instance = FindObjectOfType<UIObjeCheck>();
            }
            return instance;
        }
    }

    /// <summary>見えている範囲</summary>
    [SerializeField]
    private RectTransform viewport;

    private readonly List<UIObjeCheckNode> nodeList = new List<UIObjeCheckNode>();

    /// <summary>
    /// One buffer is reused for the viewport and every node, so the viewport corners are copied out
    /// before the loop overwrites it.
    /// </summary>
    private readonly Vector3[] corners = new Vector3[4];

    /// <summary>
    /// 表示を切り替える対象に加える
    /// </summary>
    public void AddNode(UIObjeCheckNode node)
    {
        if (!nodeList.Contains(node))
        {
            nodeList.Add(node);
        }
    }

    /// <summary>
    /// 表示を切り替える対象から外す
    /// </summary>
    public void RemoveNode(UIObjeCheckNode node)
    {
        nodeList.Remove(node);
    }

    private void LateUpdate()
    {
        viewport.GetWorldCorners(corners);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 is the
        // minimum and index 2 the maximum for an unrotated rectangle.
        Vector3 viewMin = corners[0];
        Vector3 viewMax = corners[2];
        for (int i = 0; i < nodeList.Count; i++)
        {
            nodeList[i].viewErea.GetWorldCorners(corners);
            // The comparisons are strict, so a node that only touches the viewport edge counts as
            // hidden.
            nodeList[i].Active(corners[0].x < viewMax.x && corners[2].x > viewMin.x
                && corners[0].y < viewMax.y && corners[2].y > viewMin.y);
        }
    }
}
