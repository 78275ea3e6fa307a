/*
 * Maps each IN_APPLI_TEXT_KEY to a fixed Japanese text used by the network-error and cache-clear
 * dialogs, and getInAppliText looks a key up with an empty-string fallback.
 */
using System.Collections.Generic;

public class InAppliTextData {
    public enum IN_APPLI_TEXT_KEY : int {
        HTTP_RETRY_MESSAGE,
        HTTP_RETRY_BUTTON_CANCEL_LABEL,
        HTTP_RETRY_BUTTON_OK_LABEL,
        HTTP_ERROR_MESSAGE,
        HTTP_ERROR_BUTTON_OK_LABEL,
        HTTP_MAINTE_MESSAGE,
        HTTP_BINVERSION_MESSAGE,
        HTTP_BAN_USER_MESSAGE,
        CACHE_CLEAR_MESSAGE,
        CACHE_CLEAR_BUTTON_CANCEL_LABEL,
        CACHE_CLEAR_BUTTON_OK_LABEL,
    }

    /// <summary>
    /// Keyed by the enum's integer value, with an entry for every key; being public and static, any
    /// change to it affects the whole app.
    /// </summary>
    public static Dictionary<int, string> _inAppliTextList = new Dictionary<int, string> {
        { (int)IN_APPLI_TEXT_KEY.HTTP_RETRY_MESSAGE, "通信に失敗しました。\nリトライしますか？" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_RETRY_BUTTON_CANCEL_LABEL, "いいえ" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_RETRY_BUTTON_OK_LABEL, "はい" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_ERROR_MESSAGE, "通信に失敗しました。\nタイトルに戻ります。" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_ERROR_BUTTON_OK_LABEL, "はい" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_MAINTE_MESSAGE, "現在メンテナンス中です。\n終了までご協力お願いいたします。" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_BINVERSION_MESSAGE, "最新バージョンが公開されました。\nアプリのバージョンアップを\nお願いいたします。" },
        { (int)IN_APPLI_TEXT_KEY.HTTP_BAN_USER_MESSAGE, "現在このユーザは凍結されています。" },
        { (int)IN_APPLI_TEXT_KEY.CACHE_CLEAR_MESSAGE, "キャッシュを削除しますか？" },
        { (int)IN_APPLI_TEXT_KEY.CACHE_CLEAR_BUTTON_CANCEL_LABEL, "いいえ" },
        { (int)IN_APPLI_TEXT_KEY.CACHE_CLEAR_BUTTON_OK_LABEL, "はい" },
    };

    /// <summary>
    /// Returns string.Empty instead of throwing when a key has no entry, so a missing text shows as
    /// a blank label.
    /// </summary>
    public static string getInAppliText( IN_APPLI_TEXT_KEY key ) {
        string ret = string.Empty;
        if ( _inAppliTextList.ContainsKey( (int)key ) ) {
            ret = _inAppliTextList[(int)key];
        }
        return ret;
    }
}
