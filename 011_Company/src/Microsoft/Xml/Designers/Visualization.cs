using System.ComponentModel;

namespace Microsoft.Xml.Designers
{
    /// <summary>
    /// Holds only a designer component container and does nothing else.
    /// </summary>
    class Visualization
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        } 


    }
}
