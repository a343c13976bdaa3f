using System;
using System.Windows.Forms;

namespace ArduinoProgrammer
{
	/// <summary>
	/// Starts the program.
	/// </summary>
	static class Program {
		
		[STAThread]
		static void Main () {
			Application.Run(new formArduinoProgrammer());
		}
	}
}
