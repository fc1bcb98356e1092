/*
 * Registers the Control region type with the host's plugin interface. It supplies new instances,
 * the "control" tag name and a single menu button that inserts a fresh region. Initialize fills
 * the dependency, drag-and-drop and menu arrays, which stay null until it runs.
 */
using System;
using SMath.Manager;
using SMath.Control;
using System.Windows.Forms;

namespace Regions
{
    public class PluginRegion : IPluginCustomRegion
    {
        private AssemblyInfo[] dependences;
        private MenuButton[] menuButtons;
        private DragAndDropFileType[] dragAndDropFileTypes;

        public RegionBase CreateNew()
        {
            return new Control();
        }

        public DragAndDropFileType[] DragAndDropFileTypes
        {
            get { return this.dragAndDropFileTypes; }
        }

        public MenuButton[] GetContextMenuItems(MenuContext context)
        {
            return new MenuButton[0];
        }

        public MenuButton[] MenuItems
        {
            get { return this.menuButtons; }
        }

        /// <summary>
        /// Names the region type in the host's interface, presumably matching the element used when
        /// saving and loading, which Control.ToXml and FromXml handle as attributes.
        /// </summary>
        private string tagName = "control";
        public string TagName
        {
            get { return this.tagName; }
        }

        public string[] SupportedClipboardFormats
        {
            get { return new string[] { DataFormats.UnicodeText }; }
        }

        public AssemblyInfo[] Dependences
        {
            get { return this.dependences; }
        }

        private void InsertControl(MenuButtonArgs args)
        {
            // Assigning CurrentRegion hands the new region to the host for insertion.
            args.CurrentRegion = new Control();
        }

        public void Initialize()
        {
            this.dependences = new AssemblyInfo[] {
                new AssemblyInfo("SMath Studio", new Version(0, 96), new Guid("a37cba83-b69c-4c71-9992-55ff666763bd"))
            };

            this.dragAndDropFileTypes = new DragAndDropFileType[] {};

            MenuButton control = new MenuButton(
                GlobalParams.CurLang3Letter=="RUS" ? "Control" : "Control",
                this.InsertControl);
            // Clicking the button opens and closes the menu that contains it.
            control.Behavior = MenuButtonBehavior.OpensAndClosesTheMotherMenu;
            this.menuButtons = new MenuButton[] { control };
        }

        public void Dispose()
        {
        }
    }
}
