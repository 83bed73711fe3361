using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// Transform拡張メソッド管理
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// localPosition の z だけを変える
        /// </summary>
        public static void SetLocalPositionZ(this Transform transform, float z)
        {
            // localPosition returns a copy, so the edited vector must be assigned back.
            Vector3 position = transform.localPosition;
            position.z = z;
            transform.localPosition = position;
        }
    }
}
