namespace PopArtLibrary
{
    partial class MeshWarpControl
    {
        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                blackPen.Dispose();
                whitePen.Dispose();
            }
			base.Dispose(disposing);
        }

		#region Windows Form 設計師產生的程式碼

        /// <summary> 
        /// 此為設計師支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
		private void InitializeComponent()
		{
			this.Name = "MeshWarpControl";
			this.Size = new System.Drawing.Size(144, 136);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MeshWarpControl_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MeshWarpControl_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MeshWarpControl_MouseDown);
		}
		#endregion
	}
}
