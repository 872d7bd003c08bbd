/*
 * Declares an empty dialog form. InitializeComponent only sets a 1027 by 580 client size, font
 * scaling, a centered start and no taskbar button. Dispose frees components when set, which
 * nothing here does.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public class QBCustomerList : DevExpress.XtraEditors.XtraForm
    {
        private IContainer components = null;

        public QBCustomerList()
        {
            InitializeComponent();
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
            // 
            // QBCustomerList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1027, 580);
            this.Name = "QBCustomerList";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QBCustomerList";
            this.ResumeLayout(false);
        }
    }
}
