using System.Windows.Forms;

namespace MelvavelCenter
{
	/// <summary>
	/// メニューボタンの種類
	/// </summary>
	public enum MelvavelCenterMenuItem
	{
		MelvavelEditor,
		Generator,
		Viewer,
		Converter,
		MojiFinder,
	}

	/// <summary>
	/// ランチャーのメニューボタン（MenuID は MelvavelCenterMenuItem の値、未設定は -1）
	/// </summary>
	public class MenuButton : Button
	{
		private int m_MenuID = -1;

		public int MenuID
		{
			get { return m_MenuID; }
			set { m_MenuID = value; }
		}
	}
}
