using System;

namespace EvbeDex.MasterPages.V5
{
    /// <summary>
    /// The inner master page of pages opened in a popup window: the inner page, with its padding and
    /// button bar set by the page.
    /// </summary>
    public class InnerPopup : Inner
    {
        /// <summary>
        /// Whether the content area is drawn without padding above and below.
        /// </summary>
        public bool HidePadding = false;

        private bool blueButtonBar = false;

        /// <summary>
        /// Draws the button row as the blue button bar of popups.
        /// </summary>
        public void SetBlueButtonBar()
        {
            blueButtonBar = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HidePadding)
                PTAB.Attributes["class"] = "DoNotPadTopAndBottom";
            if (blueButtonBar)
                ButtonRow.Attributes["class"] = "BlueButtonBar";
        }
    }
}
