// The paths that EasyBinding sets: each member names the tk2dBinding whose Path is
// "Class.Member" in the scene, as in () => RateUsView.Title.
namespace Assets.Scripts
{
    public static class TitleView
    {
        public static object IsVisible, Play, CloudSave, IsCloudSaveOn;
    }

    public static class PacksView
    {
        public static object IsVisible, IsWebGL, Pack1, Pack2, Pack3, Pack1Status, Pack2Status, Pack3Status;
        public static object IsPack2Open, IsPack3Open, Pack2LockStatus, Pack3LockStatus;
    }

    /// <summary>Back and OpenShopView are the top bar that the packs and levels screens share.</summary>
    public static class LevelsView
    {
        public static object IsVisible, Back, OpenShopView, Levels;
    }

    public static class BoardView
    {
        public static object IsVisible, LevelName, Back, Restart, Pause, Shop, Hint, IsHintActive, IsShareVisible, Share, IsProcessingVisible;
    }

    public static class WinView
    {
        public static object IsVisible, Next;
    }

    /// <summary>HintsNumber also stands on the board screen.</summary>
    public static class ShopView
    {
        public static object IsVisible, Back, Lots, Free, IsFreeAvailable, FreeWait, HintsNumber;
    }

    public static class PauseView
    {
        public static object IsVisible, Back;
    }

    /// <summary>The message window that every dialog of two buttons uses.</summary>
    public static class RateUsView
    {
        public static object IsVisible, Title, Text, CancelText, OkText, Cancel, Ok;
    }

    public static class EditorPanelView
    {
        public static object Load, SaveNew, ApplyColor, Generate, Paint;
    }
}

// The dialog handlers name this namespace; the views stand in Assets.Scripts, where all their users find them.
namespace Assets.Scripts.View.Bindings
{
}
