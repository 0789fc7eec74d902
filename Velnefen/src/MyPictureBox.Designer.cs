using System.Windows.Forms;
namespace Velnefen
{
    public partial class MyPictureBox
    {
        // Required designer variable.
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
