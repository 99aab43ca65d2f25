/*
 * Starts the editor by building a Def from the executable's folder, then runs the main form with
 * the first command-line argument, or an empty string when there is none.
 */
using System;
using System.Windows.Forms;
using System.IO;
using TorleVio.Dev.Common;

namespace MelvavelEditor
{
  static class Program
  {
    /// <summary>
    /// アプリケーションのメイン エントリ ポイント
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      string nowDir = Path.GetDirectoryName(Application.ExecutablePath);
      Def def = new Def(nowDir);
      Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new FormMelvavelEditor(args.Length > 0 ? args[0] : ""));
    }
  }
}
