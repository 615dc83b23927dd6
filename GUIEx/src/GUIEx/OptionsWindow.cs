/*
 * Builds the in-game options dialog with Save, Leave and Cancel buttons placed at the top, middle
 * and bottom of its client area. The first UpdateContent call creates the buttons and sizes the
 * window from them. Later calls leave the rect alone. Each frame, DoWindow draws the buttons, runs
 * the chosen game action and closes the window.
 */
using UnityEngine;

namespace GUIEx
{
    public class OptionsWindow : BaseWindow
    {
        public OptionsWindow(IGameInterface gameInterface) : base(gameInterface,
            "Menu.Options")
        {

        }

        #region BaseWindow overrides

        protected override bool UpdateContent(ref Rect windowRect)
        {
            bool isNew = false;

            // Buttons are built only once; buttonCancel, the last one assigned, marks that all
            // three exist.
            if(null == this.buttonCancel)
            {
                this.buttonSave = new UIButton("Menu.Save");
                this.buttonExit = new UIButton("Menu.Leave");
                this.buttonCancel = new UIButton("Menu.Cancel");

                isNew = true;
            }

            if(isNew)
            {
                // Width is twice the widest button, and height is two cancel heights plus the
                // other two; with three 100x30 buttons that gives 200 by 120.
                windowRect.width = 2.0f * Mathf.Max(this.buttonCancel.Width,
                    Mathf.Max(this.buttonSave.Width, this.buttonExit.Width));

                windowRect.height = 2.0f * this.buttonCancel.Height +
                    this.buttonSave.Height + this.buttonExit.Height;
            }


            return isNew;
        }

        protected override void DoWindow(int id)
        {
            Rect rectButton = this.ClientRect;

            //Save-Option
            GUI.enabled = this.gameInterface.CanSave;
            // Save is clickable only while the game reports it can save; GUI.enabled is switched
            // back on before Exit so the other two buttons stay usable.
            this.buttonSave.SetAnchor(TextAnchor.UpperCenter, rectButton);
            if(this.buttonSave.Draw())
            {
                this.gameInterface.Save();
                this.Close();
            }

            //Exit
            GUI.enabled = true;
            this.buttonExit.SetAnchor(TextAnchor.MiddleCenter, rectButton);
            if(this.buttonExit.Draw())
            {
                this.gameInterface.ExitGame();
                this.Close();
            }

            this.buttonCancel.SetAnchor(TextAnchor.LowerCenter, rectButton);
            if(this.buttonCancel.Draw())
            {
                this.Close();
            }

            this.SetTopmost();
            base.DoWindow(id);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        #endregion BaseWindow overrides

        #region Members

        private UIButton buttonSave;
        private UIButton buttonExit;
        private UIButton buttonCancel;

        #endregion Members
    }
}
