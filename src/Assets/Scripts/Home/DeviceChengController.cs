/*
 * Runs the device-transfer dialogs. Issue asks the server for a transfer code. It then fills the
 * issue dialog with the player's public ID, that code and its expiry, and opens the dialog.
 * OpenInheritance opens the entry dialog, and Inheritance sends the typed ID and code, then fades
 * to the Title scene. Both requests send the user's generate_id and read the reply into the nested
 * reply type. The issue and inheritance contents and all their fields must be assigned in the
 * Inspector before these methods run.
 */
using System;
using JALNEDOR;
using JALNEDOR.Json;
using UnityEngine;
using UnityEngine.UI;

public class DeviceChengeController : MonoBehaviour
{
    #region 前画面の処理


    /// <summary>引き継ぎ発行ダイアログ</summary>
    [Serializable]
    public class DeviceChengeContent
    {
        /// <summary>引き継ぎダイアログ</summary>
        public DialogOpenClose dialog = null;

        /// <summary>ゲームID</summary>
        public InputField device = null;

        /// <summary>シリアルコード</summary>
        public InputField serial = null;

        /// <summary>有効期限</summary>
        public InputField expirationDate = null;
    }

    /// <summary>引き継ぎ発行ダイアログ</summary>
    public DeviceChengeContent issue = null;

    /// <summary>引き継ぎダイアログ</summary>
    public DeviceChengeContent inheritance = null;

    /// <summary>引継情報発行</summary>
    public void Issue()
    {
        new JsonController<DeviceChangeJson>(Url.Device("LoadChangeCode"), j =>
        {
            // A null reply leaves the issue dialog closed and its fields unchanged.
            if (j == null)
                return;

            issue.device.text = SaveData.PublicId;

            issue.serial.text   = j.changeCode;

            issue.expirationDate.text = j.expirationDatetime;

            issue.dialog.Open();
        }, null, "generate_id", MainManager.User.GenerateId);
    }

    /// <summary>引き継ぎダイアログ</summary>
    public void OpenInheritance()
    {
        inheritance.dialog.Open();
    }

    /// <summary>引き継ぎ処理</summary>
    public void Inheritance()
    {
        // Both the ID and the code must be non-empty; otherwise no request is sent and nothing
        // changes on screen.
        if (string.IsNullOrEmpty(inheritance.device.text) || string.IsNullOrEmpty(inheritance.serial.text))
        {
            return;
        }

        // The scene change happens only when the callback receives a non-null reply. The server
        // gets the typed ID as invitation_code and the typed serial as change_code.
        new JsonController<DeviceChangeJson>(Url.Device("ExecuteDeviceChange"), j =>
        {
            if (j == null)
                return;

            // タイトルにシーン変更
            SceneChange.FadeInOut("Title");

        }, null, "generate_id"    , MainManager.User.GenerateId
            , "invitation_code" , inheritance.device.text
            , "change_code"     , inheritance.serial.text);
    }

    #endregion

    #region 前画面の処理

    /// <summary>引取発行情報</summary>
    public class DeviceChangeJson : JsonBase
    {
        /// <summary>シリアルコード</summary>
        public string changeCode;

        /// <summary>有効期限</summary>
        public string expirationDatetime;

        /// <summary>引継完了フラグ</summary>
        public bool isComplete;

        public int errorCode;
    }

    #endregion
}
