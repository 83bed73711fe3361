/*
 * Fetches the general (campaign) list once per run and copies two of its entries into the
 * rate-dialog settings and texts. Start sends the request only while Connect is false, and Success
 * writes the static fields on GeneralController and RateDialog. Success sets Connect only after
 * the whole list is read. A failed request changes nothing, so another GeneralController's Start
 * can try again.
 */
using JALNEDOR;
using UnityEngine;

/// <summary>
/// 企画情報(General/GetGeneralList)を一度取得し、評価ダイアログの設定と文言にする
/// </summary>
public class GeneralController : MonoBehaviour
{
	/// <summary>企画情報を取得済みか</summary>
	public static bool Connect = false;

	/// <summary>評価ダイアログを出す起動回数(-1:出さない)</summary>
	public static int RateDialogShowCount = -1;

	/// <summary>評価ダイアログを出すステージ回数(-1:出さない)</summary>
	public static int RateDialogShowCountStage = -1;

	/// <summary>評価ダイアログの前に問いを一つ挟むか</summary>
	public static bool RateDialogOneCushion = false;

	/// <summary>ステージ版で評価ダイアログの前に問いを一つ挟むか</summary>
	public static bool RateDialogOneCushionStage = false;

	/// <summary>評価ダイアログの企画情報の id(int1..4:回数・ステージ回数・問いを挟むか・ステージで挟むか、string1..4:タイトル日・英、本文日・英)、ボタンの文言は次の id</summary>
	private const int RateId = 1;

	/// <summary>評価ダイアログのボタンの企画情報の id(string1..5・common:評価する日・英、あとで日・英、評価しない日・英)</summary>
	private const int RateButtonId = 2;

	private void Start()
	{
		// Each instance checks this, so scene reloads don't resend the request once a response has
		// arrived.
		if (Connect)
		{
			return;
		}

		// No failure callback is passed, so on failure the statics keep their defaults (-1,
		// false).
		new General().GetGeneralList(Success, null);
	}

	private static void Success(GeneralJson json)
	{
		foreach (GeneralDto dto in json.generalList)
		{
			// Entries with active false are skipped, so a disabled entry leaves the dialog off
			// (-1) or at its earlier texts.
			if (!dto.active)
			{
				continue;
			}

			// If the list has the same id twice, the later active entry overwrites the earlier
			// one.
			if (dto.id == RateId)
			{
				RateDialogShowCount = dto.int1;
				RateDialogShowCountStage = dto.int2;
				// Only exactly 1 turns the cushion on; 0, 2 or -1 all give false.
				RateDialogOneCushion = dto.int3 == 1;
				RateDialogOneCushionStage = dto.int4 == 1;
				RateDialog.titleStringJP = dto.string1;
				RateDialog.titleStringUS = dto.string2;
				RateDialog.messageStringJP = dto.string3;
				RateDialog.messageStringUS = dto.string4;
			}

			if (dto.id == RateButtonId)
			{
				RateDialog.rateButtonStringJP = dto.string1;
				RateDialog.rateButtonStringUS = dto.string2;
				RateDialog.laterButtonStringJP = dto.string3;
				RateDialog.laterButtonStringUS = dto.string4;
				RateDialog.refuseButtonStringJP = dto.string5;
				RateDialog.refuseButtonStringUS = dto.common;
			}
		}

		Connect = true;
	}
}
