/*
 * Runs MainForm's message loop; any exception that escapes it ends the program after a dialog
 * shows its message and stack trace.
 */
using System;
using System.Windows.Forms;

using MateOn;

namespace MateOn
{
    static class Program
    {
        /// <summary>
        /// 해당 애플리케이션의 주 진입점입니다.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            try
            {
                Application.Run(new MainForm());
            }
            catch (Exception ee)
            {
                MessageBox.Show("예상하지 못한 에러로 프로그램이 종료되었습니다.\r\n" + ee.Message + "\r\n" + ee.ToString(), "Unexpected Error");
            }
        }
    }
}
