/*
 * Builds a feedback email and hands it to the device mail app through a mailto URL. Start fills a
 * category list and a parallel description list from localized text, sets the labels and loads the
 * categories into the dropdown. OpenMailer checks the Gmail and message fields and rewrites the
 * address to the gmail.com domain. It appends the chosen category's description and a block of
 * device and account details, then escapes subject and body. The recipient comes from PlayerPrefs,
 * with a default used until one is stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using Object = UnityEngine.Object;

/// <summary>
/// 機能要求や不具合報告を管理するクラス
/// </summary>
public class FeedBackManager : MonoBehaviour
{
	/// <summary>
	/// 初期Gmail
	/// </summary>
	private const string MailAddressDfault = "feedback@app.example";
	/// <summary>
	/// PlayerPrefという特殊な保存場所のキー名
	/// </summary>
	private const string MailAddressKey = "ContactManager.MailAddressKey";
	/// <summary>
	/// Main UI Object
	/// </summary>
	[SerializeField]
	GameObject mailObject;
	[SerializeField]
	Dropdown dropdown;
	[SerializeField]
	InputField gmailInputField;
	[SerializeField]
	InputField textInputField;
	[SerializeField]
	Text defaultLabel;
	[SerializeField]
	Text errorLabel;
	/// <summary>
	/// Holds the running hide timer, so a repeated error restarts the two-second countdown instead
	/// of stacking timers.
	/// </summary>
	Coroutine gmailErrorCoroutine = null;
	const string ExampleGmail = "etc@gmail.com";
	const string NEW_LINE_STRING = "\n";
	const string CAUTION_STATEMENT_BAR = "---------";
	int nowSelectToggleIndex;
	/// <summary>
	/// Entry i here and entry i of descriptionList belong to the same category; OpenMailer relies
	/// on the indexes matching.
	/// </summary>
	List<string> popUpList = new List<string>();
	List<string> descriptionList = new List<string>();
	/// <summary>
	/// Last selection recorded by DropDownChange; DropDownSet restores it, and it starts at 0.
	/// </summary>
	int dropDownIndex;

	/// <summary>
	/// メール送信先Gmailを設定、取得
	/// </summary>
	public static string MailAddress
	{
		get
		{
			// Returns the default address whenever nothing has been stored under the key.
			return PlayerPrefs.GetString(MailAddressKey, MailAddressDfault);
		}
		set
		{
			PlayerPrefs.SetString(MailAddressKey, value);
		}
	}

	public void SetText()
	{
		// OpenMailer compares the input with this label text, so input equal to the placeholder
		// counts as empty.
		if (defaultLabel != null) defaultLabel.text = Localization.GetText("c5") + ExampleGmail;
		if (errorLabel != null)
		{
			errorLabel.text = Localization.GetText("c6");
			errorLabel.gameObject.SetActive(false);
		}
	}
	void Start()
	{
		popUpList.Add(Localization.GetText("c9"));
		popUpList.Add(Localization.GetText("c10"));
		popUpList.Add(Localization.GetText("c11"));

		descriptionList.Add(Localization.GetText("c12"));
		descriptionList.Add(Localization.GetText("c13"));
		descriptionList.Add(Localization.GetText("c14"));

		SetText();

		//ドロップダウン設定
		DropDownSet();
	}

	private void GmailError()
	{
		if (errorLabel == null) return;
		errorLabel.gameObject.SetActive(true);

		// Stops the earlier timer so it cannot hide the label early for the new error.
		if (gmailErrorCoroutine != null)
			StopCoroutine(gmailErrorCoroutine);
		gmailErrorCoroutine = StartCoroutine(GmailErrorTextDelete());
	}

	System.Collections.IEnumerator GmailErrorTextDelete()
	{
		yield return new WaitForSeconds(2);
		errorLabel.gameObject.SetActive(false);
	}

	//メーラー立ち上げボタン押したとき
	public void OpenMailer()
	{
		// A missing field, empty input or input equal to the placeholder text all show the error
		// and stop.
		if (gmailInputField == null || defaultLabel == null || gmailInputField.text == defaultLabel.text || string.IsNullOrEmpty(gmailInputField.text))
		{
			GmailError();
			return;
		}

		//@の位置を検索
		int atMarkIndex = gmailInputField.text.IndexOf("@");

		if (atMarkIndex > 0)
		{
			gmailInputField.text = gmailInputField.text.Substring(0, atMarkIndex);
			gmailInputField.text += "@gmail.com";
		}
		else if (atMarkIndex == 0)
		{
			GmailError();
			return;
		}
		else
		{
			gmailInputField.text += "@gmail.com";
		}

		// Checked after the address rewrite, so the rewritten address stays in the field even when
		// the message is missing.
		if (textInputField == null || string.IsNullOrEmpty(textInputField.text))
		{
			GmailError();
			return;
		}

		string _subject = Application.productName;

		// The selected category is added in brackets, e.g. product name followed by " 【" + caption
		// + "】".
		if (dropdown != null) _subject = _subject + " 【" + dropdown.captionText.text + "】";

		string _phoneModel = SystemInfo.deviceModel;

		string _caution = CAUTION_STATEMENT_BAR + Localization.GetText("c15") + "---------" + NEW_LINE_STRING;

		string _discription = textInputField.text + NEW_LINE_STRING + NEW_LINE_STRING;

		//選択項目の説明を追加
		for (int ii = 0, length = popUpList.Count; ii < length; ii++)
		{
			if (popUpList[ii] == null)
			{
				continue;
			}

			// Matches the caption against each label and appends the description at the same
			// index.
			if (popUpList[ii] == dropdown.captionText.text)
			{
				_discription += descriptionList[ii];
				break;
			}
		}

		string _body = _discription;

		_body += NEW_LINE_STRING + NEW_LINE_STRING + _caution + NEW_LINE_STRING;

		if (gmailInputField != null) _body += "Gmail    : " + gmailInputField.text + NEW_LINE_STRING;

		if (!string.IsNullOrEmpty(SaveData.PublicId)) _body += "ID       : " + SaveData.PublicId + NEW_LINE_STRING;
		else 
			_body += "ID       : null " + NEW_LINE_STRING;

		_body += "UserID   : " + MainManager.User.GenerateId + NEW_LINE_STRING;

		_body += "Ver      : " + Application.version + NEW_LINE_STRING;
		_body += "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
		_body += "Device   : " + _phoneModel + NEW_LINE_STRING;
		_body += "Language : " + Application.systemLanguage.ToString() + NEW_LINE_STRING;

		// Percent-encodes spaces, newlines and "&" so that subject and body each stay a single
		// mailto query value; a newline becomes "%0A".
		_body = System.Uri.EscapeDataString(_body);

		_subject = System.Uri.EscapeDataString(_subject);

		Application.OpenURL("mailto:" + MailAddress + "?subject=" + _subject + "&body=" + _body);
	}

	/// <summary>
	/// ドロップダウン選択結果を知りたいときはここ
	/// </summary>
	public void OnValueChangedDropDown(int result)
	{
	}

	/// <summary>
	/// InputFieldに変更あった時に呼ばれる
	/// </summary>
	public void OnValueChangedInputField(string result)
	{
	}

	public void OnValueChengeToggle(int index)
	{
		Debug.Log(index);
		nowSelectToggleIndex = index;
	}

	public void DropDownSet()
	{
		if (!dropdown) return;

		// Clearing first keeps options from doubling if DropDownSet runs again.
		dropdown.options.Clear();

		for (var i = 0; i < popUpList.Count; i++)
		{
			dropdown.options.Add(new Dropdown.OptionData(popUpList[i]));
		}
		dropdown.value = this.dropDownIndex;
		// The caption is set from the list so it shows the restored index; popUpList must hold at
		// least dropDownIndex + 1 entries or the indexer throws.
		dropdown.captionText.text = popUpList[dropdown.value];
	}

	public void DropDownChange()
	{
		// Saves the current selection so a later DropDownSet selects it again.
		this.dropDownIndex = dropdown.value;
	}
}
