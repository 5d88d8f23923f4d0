/*
 * Shows the connect dialog modally and, only when it closes with OK, prints its PassValue entries
 * joined by commas.
 */
using System;
using System.Windows.Forms;
using LanvaTra;

static class Program
{
    [STAThread]
    static void Main()
    {
        using (Connect dialog = new Connect())
        {
            if (dialog.ShowDialog() == DialogResult.OK)
                Console.WriteLine(string.Join(",", dialog.PassValue));
        }
    }
}
