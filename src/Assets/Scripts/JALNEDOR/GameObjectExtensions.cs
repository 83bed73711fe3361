/*
 * GameObject helpers that instantiate a prefab from Resources under its own name, hide and then
 * destroy an object at play time, and clone an object into the same or another parent with the
 * source's local transform.
 */
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// GameObject拡張メソッド管理
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// リソースファイルを生成
        /// </summary>
        public static GameObject CreateFromResources(string path)
        {
            Object instantiatePrefab = Resources.Load(path);
            GameObject gameObject = Object.Instantiate(instantiatePrefab) as GameObject;
            // Gives the copy the prefab's name instead of the one Instantiate gives it.
            gameObject.name = instantiatePrefab.name;
            return gameObject;
        }

        /// <summary>
        /// GameObjectを削除
        /// </summary>
        /// <param name="gameObject"></param>
        public static void Destroy(this GameObject gameObject)
        {
            // Resolves to the overload below with a delay of zero.
            gameObject.Destroy(0f);
        }
        /// <summary>
        /// GameObjectを削除
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="time"></param>
        public static void Destroy(this GameObject gameObject, float time)
        {
            // Unity's == also treats an already destroyed object as null, so that case returns
            // here too.
            if (gameObject == null)
            {
                return;
            }
            // Outside play mode nothing is done.
            if (Application.isPlaying)
            {
                // The object is hidden, detached and shrunk at once. It leaves view and its
                // parent's children before the delayed Destroy runs after time seconds.
                gameObject.SetActive(false);
                gameObject.name = "__DestroyGameObject";
                gameObject.transform.parent = null;
                gameObject.transform.localScale = Vector3.zero;
                gameObject.transform.localPosition = Vector3.zero;
                // Destroying the GameObject does not free a material instance taken through
                // Renderer.material, so that material is cleared and destroyed here.
                if (gameObject != null && gameObject.GetComponent<Renderer>() != null && gameObject.GetComponent<Renderer>().material != null)
                {
                    gameObject.GetComponent<Renderer>().material.mainTexture = null;
                    Object.Destroy(gameObject.GetComponent<Renderer>().material);
                    gameObject.GetComponent<Renderer>().material = null;
                }
                Object.Destroy(gameObject, time);
            }
        }

        /// <summary>
        /// GameObjectを複製
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="active"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static GameObject Clone(this GameObject gameObject, bool? active = null, Transform parent = null)
        {
            if (gameObject == null)
            {
                return null;
            }
            GameObject clone = Object.Instantiate(gameObject);
            clone.name = gameObject.name;
            // Without a parent argument, the clone joins the source's parent. SetParent with false
            // keeps local values, which are then copied, so the clone matches the source's local
            // position, scale and rotation.
            if (parent == null)
            {
                clone.transform.SetParent(gameObject.transform.parent, false);
            }
            else
            {
                clone.transform.SetParent(parent.transform, false);
            }
            clone.transform.localPosition = gameObject.transform.localPosition;
            clone.transform.localScale = gameObject.transform.localScale;
            clone.transform.localRotation = gameObject.transform.localRotation;
            // A null active leaves the active state the copy took from the source.
            if (active != null)
            {
                clone.SetActive((bool)active);
            }
            return clone;
        }

        /// <summary>
        /// GameObjectを複製
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gameObject"></param>
        /// <param name="active"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T Clone<T>(this GameObject gameObject, bool? active = null, Transform parent = null) where T : class
        {
            if (gameObject == null)
            {
                return null;
            }
            GameObject clone = gameObject.Clone(active, parent);
            // The component is looked up on the clone's root only. If it is missing, null is
            // returned while the clone stays in the scene.
            return clone.GetComponent<T>();
        }
    }
}
