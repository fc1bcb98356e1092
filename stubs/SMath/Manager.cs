// Stand-in for SMath Studio's plug-in API (namespace SMath.Manager). SMath Studio is the host program and
// can't be had here: this plain replacement holds only what the plug-in and the example call.
using System;
using System.Globalization;
using SMath.Control;

namespace SMath.Manager
{
    public interface IPluginCustomRegion : IDisposable
    {
        void Initialize();
        AssemblyInfo[] Dependences { get; }
        RegionBase CreateNew();
        string TagName { get; }
        MenuButton[] MenuItems { get; }
        MenuButton[] GetContextMenuItems(MenuContext context);
        string[] SupportedClipboardFormats { get; }
        DragAndDropFileType[] DragAndDropFileTypes { get; }
    }

    public class AssemblyInfo
    {
        public AssemblyInfo(string title, Version version, Guid guid)
        {
            this.Title = title;
            this.Version = version;
            this.Guid = guid;
        }

        public string Title { get; private set; }
        public Version Version { get; private set; }
        public Guid Guid { get; private set; }
    }

    public enum MenuButtonBehavior
    {
        None,
        OpensAndClosesTheMotherMenu,
    }

    public class MenuButtonArgs
    {
        public RegionBase CurrentRegion { get; set; }
    }

    public class MenuButton
    {
        private readonly Action<MenuButtonArgs> action;

        public MenuButton(string title, Action<MenuButtonArgs> action)
        {
            this.Title = title;
            this.action = action;
        }

        public string Title { get; private set; }

        public MenuButtonBehavior Behavior { get; set; }

        // What the host calls when the button is pressed.
        public void Activate(MenuButtonArgs args)
        {
            this.action(args);
        }
    }

    public class MenuContext
    {
    }

    public class DragAndDropFileType
    {
    }

    public static class GlobalParams
    {
        // The three-letter code of the current user interface language: "RUS" under Russian.
        public static string CurLang3Letter
        {
            get { return CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName; }
        }
    }
}
