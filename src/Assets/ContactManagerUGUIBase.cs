/*
 * Base for a uGUI contact form that opens the device's mail app with a prefilled message.
 * Subclasses supply the texts, the IDs and the category list. OnEnable calls Initialize, which
 * fills the labels, hides the error text and rebuilds the dropdown from Category. OpenMailer
 * checks the Gmail field and rewrites it as an @gmail.com address. It builds the subject from the
 * product name and the selected category, and the body from that category's template plus device
 * details. It then opens a mailto URL to the address kept in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace JALNEDOR
{
	public abstract class ContactManagerUGUIBase : MonoBehaviour
	{
		#region Inspectorフィールド
		[SerializeField]
		protected Dropdown _dropdown;

		[SerializeField]
		protected InputField _gmailInputField;

		[SerializeField]
		protected Text _titleText;

		[SerializeField]
		protected Text _descriptionText;

		[SerializeField]
		protected Text _exampleMailAddressText;

		[SerializeField]
		protected Text _errorText;

		/// <summary>
		/// Returned by MailAddress until a value is stored under MailAddressKey.
		/// </summary>
		[SerializeField]
		protected string _mailAddressDfault = "support@mail.example";
		#endregion

		#region Protectedフィールド
		protected int _nowSelectToggleIndex = 0;
		/// <summary>
		/// Kept across rebuilds: ChangeDropDown saves the dropdown's value here and SetDropDown
		/// restores it.
		/// </summary>
		protected int _dropDownIndex = 0;
		#endregion

		#region Protectedプロパティ
		protected abstract string TitleText { get; }

		protected abstract string DescriptionText { get; }

		protected abstract string ErrorText { get; }

		protected abstract string ExampleMailAddress { get; }

		protected abstract string GenerateId { get; }

		protected abstract string PublicId { get; }

		protected abstract string Caution { get; }

		/// <summary>
		/// Each Key is a dropdown label, and its Value is the text OpenMailer puts at the top of
		/// the body when that label is the caption.
		/// </summary>
		protected abstract System.Collections.Generic.KeyValuePair<string, string>[] Category { get; }
		#endregion

		#region Publicアクセサ
		/// <summary>
		/// Uses the runtime type name, so a subclass named ContactManager uses
		/// "ContactManager.MailAddressKey" and each subclass stores its own address.
		/// </summary>
		protected virtual string MailAddressKey
		{
			get
			{
				return (this.GetType().Name) + ".MailAddressKey";
			}
		}

		public virtual string MailAddress
		{
			get
			{
				return PlayerPrefs.GetString(this.MailAddressKey, this._mailAddressDfault);
			}

			set
			{
                PlayerPrefs.SetString(this.MailAddressKey, value);
			}
		}
		#endregion

		#region Publicメソッド
		public virtual void Initialize()
		{
			if (this._titleText != null)
			{
				this._titleText.text = this.TitleText;
			}

			if (this._descriptionText != null)
			{
				this._descriptionText.text = this.DescriptionText;
			}

			if (this._exampleMailAddressText != null)
			{
				this._exampleMailAddressText.text = this.ExampleMailAddress;
			}

			if (this._errorText != null)
			{
				this._errorText.text = this.ErrorText;
				this._errorText.gameObject.SetActive(false);
			}

			this.SetDropDown(this.Category);
		}

		public virtual void OpenMailer()
		{
			// Rejects a missing field, an empty entry, or text still equal to the example address
			// shown beside it.
			if (this._gmailInputField == null || this._exampleMailAddressText == null || this._gmailInputField.text == this._exampleMailAddressText.text || string.IsNullOrEmpty(this._gmailInputField.text))
			{
				this.ErrorGmail();
				return;
			}
			
			int atMarkIndex = this._gmailInputField.text.IndexOf("@");

			if(atMarkIndex > 0)
			{
				this._gmailInputField.text = this._gmailInputField.text.Substring(0, atMarkIndex);
				this._gmailInputField.text += "@gmail.com";
			}
			else if(atMarkIndex == 0)
			{
				this.ErrorGmail();
				return;
			}
			else
			{
				this._gmailInputField.text += "@gmail.com";
			}
			
			string title = Application.productName;

			if (this._dropdown != null)
			{
				title += " 【" + this._dropdown.captionText.text + "】";
			}

			string model = SystemInfo.deviceModel;

			string category = string.Empty;

			// With no dropdown, or no Key matching the caption, the body starts empty.
			for(int i = 0, j = this.Category.Length; i < j; i++)
			{
				if(this._dropdown != null && this.Category[i].Key == this._dropdown.captionText.text)
				{
					category = this.Category[i].Value;
					break;
				}
			}
			
			string body = category;

			body += Environment.NewLine + Environment.NewLine + this.Caution + Environment.NewLine + Environment.NewLine;

			if(this._gmailInputField != null)
			{
				body += "Gmail    : " + this._gmailInputField.text + Environment.NewLine;
			}

			body += "ID       : " + (string.IsNullOrEmpty(this.PublicId) ? "null " : this.PublicId) + Environment.NewLine;
			body += "UserID   : " + this.GenerateId + Environment.NewLine;
			body += "Ver      : " + Application.version + Environment.NewLine;
			body += "OS       : " + SystemInfo.operatingSystem + Environment.NewLine;
			body += "Device   : " + model + Environment.NewLine;
			body += "Language : " + Application.systemLanguage.ToString() + Environment.NewLine;

			// Escaped as URI data so that line breaks, spaces, & and ? in the text cannot break
			// the mailto query.
			body = Uri.EscapeDataString(body);
			title = Uri.EscapeDataString(title);

			// With no stored address nothing opens and no error is shown.
			if (string.IsNullOrEmpty(this.MailAddress))
			{
				return;
			}
			
			Application.OpenURL("mailto:" + this.MailAddress + "?subject=" + (string.IsNullOrEmpty(title) ? string.Empty : title) + "&body=" + (string.IsNullOrEmpty(body) ? string.Empty : body));
		}

		public virtual void OnValueChangedDropDown(int result) { }

		public virtual void OnValueChangedInputField(string result) { }

		public void OnValueChengeToggle(int index)
		{
			this._nowSelectToggleIndex = index;
		}

		public virtual void SetDropDown()
		{
			this.SetDropDown(this.Category);
		}

		public virtual void ChangeDropDown()
		{
			if (this._dropdown == null)
			{
				return;
			}

			this._dropDownIndex = this._dropdown.value;
		}
		#endregion

		#region Protectedメソッド
		protected virtual void OnEnable()
		{
			this.Initialize();
		}

		/// <summary>
		/// While the error text is visible, further calls return early, so repeated taps cannot
		/// start a second timer that would hide it sooner.
		/// </summary>
		protected virtual void ErrorGmail()
		{
			if (this._errorText == null)
			{
				return;
			}

			if (this._errorText.gameObject.activeSelf == true)
			{
				return;
			}

			this._errorText.gameObject.SetActive(true);

			this.DelayProcess(2f, () =>
			{
				this._errorText.gameObject.SetActive(false);
			});
		}

		protected virtual void DelayProcess(float seconds, System.Action action)
		{
			this.StartCoroutine(this.DelayProcessThread(seconds, action));
		}

		protected virtual IEnumerator DelayProcessThread(float seconds, System.Action action)
		{
			if (action == null)
			{
				yield break;
			}

			yield return new WaitForSeconds(seconds);

			action();
		}

		/// <summary>
		/// Option labels come from the pairs' keys. The saved index is restored and the caption is
		/// set from the same pair, so the index must lie within the new list.
		/// </summary>
		protected virtual void SetDropDown(params System.Collections.Generic.KeyValuePair<string, string>[] category)
		{
			if (this._dropdown == null)
			{
				return;
			}

			this._dropdown.options.Clear();

			for (int i = 0; i < category.Length; i++)
			{
				this._dropdown.options.Add(new Dropdown.OptionData(category[i].Key));
			}

			this._dropdown.value = this._dropDownIndex;

			this._dropdown.captionText.text = category[this._dropdown.value].Key;
		}
		#endregion
	}
}
