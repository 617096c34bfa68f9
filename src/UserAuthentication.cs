/*
 * A fixed login dialog; its constructor only builds the designer-made controls.
 */
using System;
using System.Windows.Forms;

namespace minelio.eshop.launcher
{
    public partial class UserAuthentication : Form
    {
        public UserAuthentication()
        {
            InitializeComponent();
        }
    }
}
