/*
 * On Start, registers a new user when no generate ID is stored and otherwise logs in, keeping the
 * returned user data in the field shown in the inspector.
 */
using JALNEDOR;
using UnityEngine;

public class UserSample : MonoBehaviour
{
    public UserDto userDto;

    /// <summary>
    /// 開始時
    /// </summary>
    private void Start ()
    {
        // ジェネレートIDが無ければ登録する
        User user = new User();
        if (string.IsNullOrEmpty(user.GenerateId))
        {
            user.Register((UserJson userJson) =>
            {
                userDto = userJson.user;
            }, null);
            return;
        }
        // ジェネレートIDがあればログインする
        user.Login((UserJson userJson) =>
        {
            userDto = userJson.user;
        }, null);
	}
}
