/// <summary>
/// 变更类型: what a CommonDeleteEvent change did. It sits in the global namespace, where its callers
/// name it (global::ActionType).
/// </summary>
public enum ActionType
{
    Add,
    Delete,
    Update,
    Move,
    Rename,
    /// <summary>
    /// 其他变更 (the listeners rebind).
    /// </summary>
    ActionCustom
}

namespace Galrarix.B
{
    /// <summary>
    /// 全局变更通知: one event per kind of change (with a raiser where the client raises it), so that every open
    /// view that shows the changed thing can follow it. A raiser calls the listeners on the caller's thread.
    /// </summary>
    public static class CommonDeleteEvent
    {
        #region 插件
        public delegate void ChangePlugin(object plugin, ActionType type);
        public static event ChangePlugin SetChangePlugin;
        public static void ESetChangePlugin(object plugin, ActionType type)
        {
            SetChangePlugin?.Invoke(plugin, type);
        }

        public delegate void ChangePluginGroup(object group, ActionType type);
        public static event ChangePluginGroup SetChangePluginGroup;
        public static void ESetChangePluginGroup(object group, ActionType type)
        {
            SetChangePluginGroup?.Invoke(group, type);
        }

        public delegate void ReBindPluginGroup();
        public static event ReBindPluginGroup SetChangeReBindPluginGroup;
        public static void ESetChangeReBindPluginGroup()
        {
            SetChangeReBindPluginGroup?.Invoke();
        }

        public delegate void UpdatePluginImageButtonBySoftKey(string softKey);
        public static event UpdatePluginImageButtonBySoftKey SetUpdatePluginImageButtonBySoftKey;
        #endregion

        #region 用户
        public delegate void ChangeCurrUser();
        public static event ChangeCurrUser SetChangeCurrUser;

        public delegate void ChangeUserInfo();
        public static event ChangeUserInfo SetChangeUserInfo;
        public static void ESetChangeUserInfo()
        {
            SetChangeUserInfo?.Invoke();
        }

        public delegate void ChangeUserLogo();
        public static event ChangeUserLogo SetChangeUserLogo;

        public delegate void ChangeLineState(bool isOnline);
        public static event ChangeLineState SetChangeLineState;
        public static void ESetChangeLineState(bool isOnline)
        {
            SetChangeLineState?.Invoke(isOnline);
        }

        public delegate void ChangeBackground(string skin);
        public static event ChangeBackground SetChangeBackground;
        public static void ESetChangeBackground(string skin)
        {
            SetChangeBackground?.Invoke(skin);
        }

        public delegate void ChangeMsgNotice();
        public static event ChangeMsgNotice SetChangeMsgNotice;
        public static void ESetChangeMsgNotice()
        {
            SetChangeMsgNotice?.Invoke();
        }
        #endregion

        #region 资源与组织
        public delegate void ChangeResFriend(object user, ActionType type);
        public static event ChangeResFriend SetChangeResFriend;
        public static void ESetChangeResFriend(object user, ActionType type)
        {
            SetChangeResFriend?.Invoke(user, type);
        }

        public delegate void ChangeResComp(object comp, ActionType type);
        public static event ChangeResComp SetChangeResComp;
        public static void ESetChangeResComp(object comp, ActionType type)
        {
            SetChangeResComp?.Invoke(comp, type);
        }

        public delegate void ChangeResGroup(object group, ActionType type);
        public static event ChangeResGroup SetChangeResGroup;

        public delegate void ChangeCompGroup(object group, ActionType type);
        public static event ChangeCompGroup SetChangeCompGroup;

        public delegate void ChangeCompMember(object member, ActionType type);
        public static event ChangeCompMember SetChangeCompMember;
        public static void ESetChangeCompMember(object member, ActionType type)
        {
            SetChangeCompMember?.Invoke(member, type);
        }

        public delegate void ReBindViewComp();
        public static event ReBindViewComp SetChangeViewComp;
        #endregion

        #region 消息
        /// <summary>
        /// A chat record to show in the open chat with its user.
        /// </summary>
        public delegate void DeleReadRecord(object record);
        public static event DeleReadRecord EventReadRecord;
        public static void EReadRecord(object record)
        {
            EventReadRecord?.Invoke(record);
        }
        #endregion
    }
}
