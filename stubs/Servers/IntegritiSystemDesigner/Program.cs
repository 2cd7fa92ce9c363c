// Stand-in for the product's system designer, which cannot be had here: a window naming the path
// it was given; the process exits when the window is closed.
using System.Drawing;
using System.Windows.Forms;

namespace IntegritiSystemDesigner
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var lForm = new Form { Text = "Integriti System Designer", ClientSize = new Size(500, 120) };
			lForm.Controls.Add(new Label { Dock = DockStyle.Fill, Text = "System: " + (args.Length > 0 ? args[0] : "") });
			Application.Run(lForm);
		}
	}
}
