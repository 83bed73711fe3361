/*
 * Asks the server for maintenance and version information when Open is called. From the reply, it
 * shows an update dialog, shows a maintenance dialog, or hides itself. The reply arrives in
 * Success through the JsonController callback, which checks the version first and the maintenance
 * flag second. Both dialog paths pick Japanese or English strings from the DTO according to
 * SaveData.Japanese and set MainManager.Instance.maintenance to true, while the pass-through path
 * sets it to false. The two Touch methods are dialog button handlers: one opens a store page and
 * the other quits the application.
 */
using JALNEDOR;
using JALNEDOR.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MaintenanceManager : MonoBehaviour
{
    [SerializeField]
    private DialogOpenClose updateDialog = null;
    [SerializeField]
    private Text updateTitleText = null;
    [SerializeField]
    private Text updateText = null;
    [SerializeField]
    private DialogOpenClose maintenanceDialog = null;
    [SerializeField]
    private Text maintenanceTitleText = null;
    [SerializeField]
    private Text maintenanceText = null;
    [SerializeField]
    private Text maintenanceTimeText = null;
    [SerializeField]
    private Text annotationText = null;

    /// <summary>
    /// Reply payload whose texts come in paired Japanese (_jp) and English (_en) fields; OpenUpdate
    /// and OpenMaintenance take one field from each pair.
    /// </summary>
    [Serializable]
    public class MaintenanceDto
    {
        /// <summary> ID </summary>
        public int id = 0;
        /// <summary> バージョン </summary>
        public string ver = null;
        /// <summary> アップデート時タイトル : 日本語 </summary>
        public string ver_title_jp = null;
        /// <summary> アップデート時タイトル : 英語 </summary>
        public string ver_title_en = null;
        /// <summary> アップデート時本文 : 日本語 </summary>
        public string ver_jp = null;
        /// <summary> アップデート時本文 : 英語 </summary>
        public string ver_en = null;
        /// <summary> メンテナンス時タイトル : 日本語 </summary>
        public string maintenance_title_jp = null;
        /// <summary> メンテナンス時タイトル : 英語 </summary>
        public string maintenance_title_en = null;
        /// <summary> メンテナンス時本文 : 日本語 </summary>
        public string maintenance_jp = null;
        /// <summary> メンテナンス時本文 : 英語 </summary>
        public string maintenance_en = null;
        /// <summary> 対応費用について記載 : 日本語 </summary>
        public string annotation_jp = null;
        /// <summary> 対応費用について記載 : 英語 </summary>
        public string annotation_en = null;
        /// <summary> 開始時間 </summary>
        public DateTime start_datetime;
        /// <summary> 終了時間 </summary>
        public DateTime end_datetime;
    }

    /// <summary>
    /// Top-level reply: maintenanceDto holds the texts and version, maintenance is the flag Success
    /// tests, and startTime and endTime are the strings joined into the maintenance time line.
    /// </summary>
    [Serializable]
    public class MaintenanceJson : JsonBase
    {
        public MaintenanceDto maintenanceDto = null;
        public bool maintenance = false;
        public string startTime = string.Empty;
        public string endTime = string.Empty;
    }

    public void Open()
    {
        new JsonController<MaintenanceJson>(Url.Maintenance("GetMstMaintenance")
            , (j) =>
            {
                Success(j);
            }
            , null,
            new object[]
            {
                "test", 0
            }
        );
    }

    private void Success(MaintenanceJson j)
    {
        // The version check runs before the maintenance flag, so when CompareVersion returns 1 the
        // update dialog is shown even if maintenance is also set.
        if (ApplicationExtensions.CompareVersion(j.maintenanceDto.ver, Application.version) == 1)
        {
            OpenUpdate(j.maintenanceDto);
        }
        else if (j.maintenance)
        {
            OpenMaintenance(j.maintenanceDto, j);
        }
        else
        {
            // Neither case applies, so the maintenance state is cleared and this object is
            // deactivated.
            MainManager.Instance.maintenance = false;
            gameObject.SetActive(false);
        }
    }

    private void OpenUpdate(MaintenanceDto dto)
    {
        var isJapanese = SaveData.Japanese;
        updateTitleText.text = isJapanese ? dto.ver_title_jp : dto.ver_title_en;
        updateText.text = isJapanese ? dto.ver_jp : dto.ver_en;
        updateDialog.Open();
        MainManager.Instance.maintenance = true;
    }

    public void TouchUpdate()
    {
        Application.OpenURL("market://details?id=com.obveza.sengokushogi");
    }

    private void OpenMaintenance(MaintenanceDto dto, MaintenanceJson j)
    {
        var isJapanese = SaveData.Japanese;
        maintenanceTitleText.text = isJapanese ? dto.maintenance_title_jp : dto.maintenance_title_en;
        maintenanceText.text = isJapanese ? dto.maintenance_jp : dto.maintenance_en;
        maintenanceTimeText.text = Localization.GetText("t189") + j.startTime + " ～ " + j.endTime;
        annotationText.text = isJapanese ? dto.annotation_jp : dto.annotation_en;
        maintenanceDialog.Open();
        MainManager.Instance.maintenance = true;
    }

    public void TouchClose()
    {
        Application.Quit();
    }
}
