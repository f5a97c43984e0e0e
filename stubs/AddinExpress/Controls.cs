// Stand-in for Add-in Express's Office controls (AddinExpress.MSO): Components added to the container
// passed to their constructor, holding what the add-in sets; the host clicks them with PerformClick.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp { ohaWord = 1 }
    public enum ADXRibbons { msrWordDocument = 1 }
    public enum ADXMsoButtonStyle { msoButtonIconAndCaption = 3, msoButtonIconAndWrapCaptionBelow = 15 }
    public enum ADXRibbonXControlSize { Large = 1 }

    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public interface IRibbonControl
    {
        string Id { get; }
    }

    /// <summary>What every command bar and ribbon control holds.</summary>
    public abstract class ADXControl : Component
    {
        protected ADXControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }

        /// <summary>The host's click; hidden or disabled controls and those that take none ignore it.</summary>
        public virtual void PerformClick() { }
    }

    public class ADXCommandBar : ADXControl
    {
        public ADXCommandBar(IContainer container) : base(container) { }

        public string CommandBarTag { get; set; }
        public List<ADXControl> Controls { get; } = new List<ADXControl>();
        public ADXOfficeHostApp SupportedApps { get; set; }
        public int UpdateCounter { get; set; }
        public bool UseForRibbon { get; set; }
    }

    public class ADXCommandBarButton : ADXControl
    {
        public ADXCommandBarButton(IContainer container) : base(container) { }

        public event ADXClick_EventHandler Click;
        public string ControlTag { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public int UpdateCounter { get; set; }

        public override void PerformClick()
        {
            if (Enabled && Visible)
                Click?.Invoke(this);
        }
    }

    public abstract class ADXRibbonControl : ADXControl, IRibbonControl
    {
        protected ADXRibbonControl(IContainer container) : base(container) { }

        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container) { }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonGroup : ADXRibbonTab
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container) { }

        public event ADXRibbonOnAction_EventHandler OnClick;
        public ADXRibbonXControlSize Size { get; set; }

        public override void PerformClick()
        {
            if (Enabled && Visible)
                OnClick?.Invoke(this, this, false);
        }
    }

    public class ADXRibbonComboBox : ADXRibbonControl
    {
        public ADXRibbonComboBox(IContainer container) : base(container) { }

        public List<ADXRibbonItem> Items { get; } = new List<ADXRibbonItem>();
        /// <summary>The text in the box; the host sets it.</summary>
        public string Text { get; set; } = string.Empty;
    }

    public class ADXRibbonItem : ADXRibbonControl
    {
        public ADXRibbonItem(IContainer container) : base(container) { }
    }
}
