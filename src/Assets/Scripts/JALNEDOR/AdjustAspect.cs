/*
 * Fits a camera's viewport rectangle to a fixed width-to-height ratio, 9:16 by default. The
 * rectangle is centered on the screen, and bars are left where the screen's ratio differs. Because
 * of ExecuteInEditMode, OnEnable and OnValidate run in the editor as well as in play mode. Both go
 * through Reset, which takes the Camera from the same GameObject when none is assigned and then
 * calls the static Adjust with the inspector values. The other static Adjust overloads supply the
 * default ratio or look up the Camera on a GameObject, and all of them end in Adjust(Camera,
 * float, float), which computes and writes camera.rect.
 */
using JALNEDOR;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// 特定の解像度になるようにカメラのビューポート変更するクラス
    /// </summary>
    [ExecuteInEditMode]
    public class AdjustAspect : MonoBehaviour
    {
        /// <summary>
        /// 横
        /// </summary>
        public const float Width = 9f;

        /// <summary>
        /// 縦
        /// </summary>
        public const float Height = 16f;

        /// <summary>
        /// 対象カメラ
        /// </summary>
        public Camera target;

        /// <summary>
        /// 横
        /// </summary>
        public float width = Width;

        /// <summary>
        /// 縦
        /// </summary>
        public float height = Height;

        /// <summary>
        /// 古いスクリーンサイズ
        /// </summary>
        private Vector2 oldScreenSize;

        /// <summary>
        /// 有効化時
        /// </summary>
        private void OnEnable()
        {
            Reset();
        }

        /// <summary>
        /// 有効性を確認時
        /// </summary>
        private void OnValidate()
        {
            // Running again on every inspector edit shows a change to width or height in the
            // viewport at once.
            Reset();
        }

        /// <summary>
        /// 更新時
        /// </summary>
        private void Update()
        {
        }

        /// <summary>
        /// リセットする
        /// </summary>
        public void Reset()
        {
            if(target == null)
            {
                // If the GameObject has no Camera, target stays null and Adjust only logs.
                target = gameObject.GetComponent<Camera>();
            }
            Adjust(target, width, height);
        }

        /// <summary>
        /// ビューポート調整
        /// </summary>
        /// <param name="camera">カメラ</param>
        /// <param name="width">横</param>
        /// <param name="height">縦</param>
        public static void Adjust(Camera camera, float width, float height)
        {
            if (camera == null)
            {
                Debug.Log("cameraが設定されていません。");
                return;
            }
            // Each vector holds width, height and the short side divided by the long side, so z is
            // at most 1 and only the ratio matters: 9 by 16 and 1080 by 1920 both give 0.5625.
            Vector3 target = Vector3.zero;
            if (width > height)
            {
                target.Set(width, height, height / width);
            }
            else
            {
                target.Set(width, height, width / height);
            }
            Vector3 screen = Vector3.zero;
            if (Screen.width > Screen.height)
            {
                screen.Set(Screen.width, Screen.height, (float)Screen.height / (float)Screen.width);
            }
            else
            {
                screen.Set(Screen.width, Screen.height, (float)Screen.width / (float)Screen.height);
            }
            Vector2 value = Vector2.zero;
            // A larger z means the target is closer to square than the screen. Example: a 9x16
            // target (z 0.5625) on a 1080x2400 screen (z 0.45) lands here, and because the screen
            // is portrait the width stays 1 while the height becomes 1080/9*16/2400 = 0.8.
            if (target.z > screen.z)
            {
                if (screen.x > screen.y)
                {
                    value.Set(screen.y / target.y * target.x / screen.x, 1f);
                }
                else
                {
                    value.Set(1f, screen.x / target.x * target.y / screen.y);
                }
            }
            else
            {
                // Example: a 9x16 target on a 1536x2048 screen (z 0.75) lands here. The target is
                // portrait, so the width becomes 2048/16*9/1536 = 0.75 and the height stays 1.
                // With equal ratios the fraction works out to 1 and the camera fills the screen.
                if (target.x > target.y)
                {
                    value.Set(1f, screen.x / target.x * target.y / screen.y);
                }
                else
                {
                    value.Set(screen.y / target.y * target.x / screen.x, 1f);
                }
            }
            // Half of the unused space goes on each side, so the 0.8-high case gives a rect at y
            // 0.1 with bars of 0.1 above and below.
            camera.rect = new Rect((1f - value.x) * 0.5f, (1f - value.y) * 0.5f, value.x, value.y);
        }

        /// <summary>
        /// ビューポート調整
        /// </summary>
        /// <param name="camera">カメラ</param>
        public static void Adjust(Camera camera)
        {
            if (camera == null)
            {
                Debug.Log("cameraが設定されていません。");
                return;
            }
            Adjust(camera, Width, Height);
        }

        /// <summary>
        /// ビューポート調整
        /// </summary>
        /// <param name="camera"></param>
        public static void Adjust(GameObject camera)
        {
            if (camera == null)
            {
                Debug.Log("cameraが設定されていません。");
                return;
            }
            Camera component = camera.GetComponent<Camera>();
            if (component == null)
            {
                Debug.Log("gameObjectにCameraのComponentが付いていません。");
                return;
            }
            // Passes the GameObject to the GameObject overload with the default ratio, which looks
            // up the Camera again.
            Adjust(camera, Width, Height);
        }

        /// <summary>
        /// ビューポート調整
        /// </summary>
        /// <param name="camera">カメラを設置したゲームオブジェクト</param>
        /// <param name="width">横</param>
        /// <param name="height">縦</param>
        public static void Adjust(GameObject camera, float width, float height)
        {
            if (camera == null)
            {
                Debug.Log("cameraが設定されていません。");
                return;
            }
            Camera component = camera.GetComponent<Camera>();
            if (component == null)
            {
                Debug.Log("gameObjectにCameraのComponentが付いていません。");
                return;
            }
            Adjust(component, width, height);
        }
    }
}
