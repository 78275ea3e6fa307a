/*
 * Opens the device mail app with a support message whose subject and body template are chosen by
 * the inquiry purpose. The user's name, id, device model, app version and OS version are filled
 * into placeholders appended to the end of the body.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MailerController : Singleton<MailerController>
{
	public enum PURPOSE_TYPE
	{
		REQUEST,
		DEFECT,
		SHOP_USE,
		OTHERS,
	};

	private const string MAIL_ADRESS = "support@helpdesk-mail.example";
	private const string NEW_LINE_STRING = "\n";
	private const string CUSTOMER_INFO = "【お客様情報】\n※以下の文章は削除しないで下さい。\nユーザ名：#USER_NAME#\nユーザID：#USER_ID#\nデバイス：#DEVICE_MODEL#\nアプリバージョン：#APPLI_VERSION#\nOSバージョン：#OS_VERSION#";

	/// <summary>
	/// Both tables need an entry for each PURPOSE_TYPE, because OpenMailer indexes them directly
	/// and a missing key throws KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<PURPOSE_TYPE, string> mailSubject = new Dictionary<PURPOSE_TYPE, string>() 
	{
		{ PURPOSE_TYPE.REQUEST,		"【ご要望】"},
		{ PURPOSE_TYPE.DEFECT,		"【不具合】"},
		{ PURPOSE_TYPE.SHOP_USE,	"【ゴールド購入】"},
		{ PURPOSE_TYPE.OTHERS,		"【その他】"},
	};

	private readonly Dictionary<PURPOSE_TYPE, string> mailBody = new Dictionary<PURPOSE_TYPE, string>() 
	{
		{ PURPOSE_TYPE.REQUEST,		"【お問い合わせ内容】\nご要望など、ご記入ください。\n\n\n\n"},
		{ PURPOSE_TYPE.DEFECT,		"【お問い合わせ内容】\n発生した不具合につきましてご記入下さい。\n\n『発生日時』\n\n\n\n『発生場所』\n\n\n\n『発生内容』\n\n\n\n"},
		{ PURPOSE_TYPE.SHOP_USE,	"【お問い合わせ内容】\nお問い合わせ頂いた詳細を、ご記入ください。\n\n\n\n"},
		{ PURPOSE_TYPE.OTHERS,		"【お問い合わせ内容】\nお問い合わせ頂いた詳細を、ご記入ください。\n\n\n\n"},
	};

	public void OpenMailer(PURPOSE_TYPE purposeType)
	{
		//-------------------------------------------------------------------------------------------------
		string subject = mailSubject[purposeType];
		string body = mailBody[purposeType];
		//-------------------------------------------------------------------------------------------------
		//顧客情報の挿入
		body += CUSTOMER_INFO;
		body = body.Replace("#USER_NAME#", Singleton<UserData>.GetInstance().UserName);
		body = body.Replace("#USER_ID#", Singleton<UserData>.GetInstance().UserId.ToString());
		body = body.Replace("#DEVICE_MODEL#", Common.GetDeviceModel());
		body = body.Replace("#APPLI_VERSION#", Common.GetBinVersion());
		body = body.Replace("#OS_VERSION#", SystemInfo.operatingSystem);
		//--------------------------------------------------------------------------------------------------
		//改行,スペース記号はEscape(Android対応)これをやらないとうまく検索出来ないことがある
		subject = Uri.EscapeDataString(subject);
		// Escaping turns newlines and spaces into percent codes, for example "\n" into "%0A", so
		// the mailto URL keeps the subject and body intact. It runs after the placeholders are
		// replaced so the inserted user values are escaped as well.
		body = Uri.EscapeDataString(body);
		//--------------------------------------------------------------------------------------------------
		//メーラー起動
		Application.OpenURL
		(
			"mailto:" + 
			MAIL_ADRESS + 
			"?subject=" +
			subject +
			"&body=" +
			body
		);
	}
}
