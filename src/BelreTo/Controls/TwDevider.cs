/*
 * Shows a solid line as a user control whose size is derived from Orientation, Length and
 * Thickness rather than set directly. Each property setter and every resize run UpdateSize, so the
 * control returns to those dimensions whenever it is resized from outside.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using BelreTo.Utils;
using System.Windows.Forms;

namespace BelreTo.Controls
{
    public class TwDevider : UserControl
    {
        private TALBEVANOrientation orientation;

        private System.ComponentModel.IContainer components = null;

        private int length = 30;

        private int thickness = 1;

        public TwDevider()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Description("Style settings")]
        [System.ComponentModel.Category("Style")]
        public TALBEVANOrientation Orientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                UpdateSize(orientation);
                // In the designer, PerformLayout makes the new size show at once.
                if (DesignMode)
                {
                    this.PerformLayout();
                }
            }
        }

        [System.ComponentModel.Description("Style settings")]
        [System.ComponentModel.Category("Style")]
        public int Length
        {
            get { return length; }
            set
            {
                length = value;
                if (DesignMode)
                {
                    this.PerformLayout();
                }
                UpdateSize(Orientation);
            }
        }

        [System.ComponentModel.Description("Style settings")]
        [System.ComponentModel.Category("Style")]
        public int Thickness
        {
            get { return thickness; }
            set
            {
                thickness = value;
                if (DesignMode)
                {
                    this.PerformLayout();
                }
                UpdateSize(Orientation);
            }
        }

        /// <summary>
        /// Only Length goes through GetDPIScaledValue; Thickness is used in raw pixels. With the
        /// defaults a horizontal line is GetDPIScaledValue(30) wide and 1 pixel high, and a
        /// vertical one the reverse.
        /// </summary>
        private void UpdateSize(TALBEVANOrientation orientation)
        {
            if (orientation == TALBEVANOrientation.Horizontal)
            {
                this.Size = new Size(TwUtil.GetDPIScaledValue(Length), Thickness);
            }
            else
            {
                this.Size = new Size(Thickness, TwUtil.GetDPIScaledValue(Length));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Re-applying the derived size here undoes any outside resize; the Size assignment
            // triggers one more resize, which applies the same size again.
            UpdateSize(Orientation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TALBEVANDevider";
            this.Size = new System.Drawing.Size(1, 150);
            this.ResumeLayout(false);
        }
    }
}
