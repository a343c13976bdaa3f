/*
 * Drives the Arduino programmer form through its named controls, as a user would, and checks the
 * boxes that make up the avrdude command and its output. A few helpers do the work the tests
 * share: reading a box, completing a private file dialog through reflection, and pressing Program
 * under a chosen PATH. PATH is process-wide state, so the helper restores it after each click.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ArduinoProgrammer
{
	/// <summary>
	/// The form's jobs, run through its controls as a user runs them.
	/// </summary>
	public class FormTests {
		
		/// <summary>
		/// The output box starts with this text whether or not anything has run yet.
		/// </summary>
		const string tips = "Not Working?";
		
		static string text (Form form, string name) {
			return form.Controls[name].Text;
		}
		
		/// <summary>
		/// Fill a dialog as OK does: its FileName, then its FileOk.
		/// </summary>
		static void choose (Form form, string dialogName, string fileName) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			// The dialogs are private fields of the form, so reflection fetches the instance that
			// the form's FileOk handlers are attached to.
			OpenFileDialog dialog = (OpenFileDialog)typeof(formArduinoProgrammer).GetField(dialogName, flags).GetValue(form);
			dialog.FileName = fileName;
			// Calling the protected OnFileOk raises FileOk just as pressing OK would, without
			// showing the dialog.
			typeof(FileDialog).GetMethod("OnFileOk", flags).Invoke(dialog, new object[] { new CancelEventArgs() });
		}
		
		/// <summary>
		/// Press Program with PATH set to the given folders.
		/// </summary>
		static void program (Form form, string path) {
			string oldPath = Environment.GetEnvironmentVariable("PATH");
			// The form looks up the programs it starts through PATH, so this swap decides which
			// programs it finds.
			Environment.SetEnvironmentVariable("PATH", path);
			try {
				// a button clicks only while it is shown
				form.Show();
				((Button)form.Controls["buttonProgram"]).PerformClick();
			} finally {
				// This runs in finally, so PATH is restored even when the click throws and later
				// tests still see the real PATH.
				Environment.SetEnvironmentVariable("PATH", oldPath);
			}
		}
		
		[Fact]
		public void startShowsDefaults () {
			using (var form = new formArduinoProgrammer()) {
				// As a C# literal this is -P\\.\COM4 in the box: the port is wrapped in a device
				// path, and the hex file name is quoted.
				string arguments = "-F -v -pm168 -cstk500v1 -P\\\\.\\COM4 -b19200 -D -Uflash:w:\"file.hex\":i";
				Assert.Equal("file.hex", text(form, "textBoxHexFilePath"));
				Assert.Equal("COM4", text(form, "textBoxPort"));
				Assert.Equal(arguments, text(form, "textBoxArguments"));
				Assert.Equal("avrdude " + arguments, text(form, "textBoxCommand"));
				Assert.StartsWith(tips, text(form, "textBoxOutput"));
			}
		}
		
		[Fact]
		public void typingComposesCommand () {
			using (var form = new formArduinoProgrammer()) {
				form.Controls["textBoxPort"].Text = "COM7";
				form.Controls["textBoxHexFilePath"].Text = "my file.hex";
				string arguments = "-F -v -pm168 -cstk500v1 -P\\\\.\\COM7 -b19200 -D -Uflash:w:\"my file.hex\":i";
				Assert.Equal(arguments, text(form, "textBoxArguments"));
				Assert.Equal("avrdude " + arguments, text(form, "textBoxCommand"));
				
				form.Controls["textBoxAVRDudePath"].Text = "/usr/bin/avrdude";
				// Only the program part of the command changes; the arguments box is kept as it
				// is.
				Assert.Equal("/usr/bin/avrdude " + arguments, text(form, "textBoxCommand"));
				
				form.Controls["textBoxArguments"].Text = "-v";
				// Edited arguments reach the command unchanged rather than being rebuilt from the
				// port and file boxes.
				Assert.Equal("/usr/bin/avrdude -v", text(form, "textBoxCommand"));
			}
		}
		
		[Fact]
		public void browseFillsEachBox () {
			using (var form = new formArduinoProgrammer()) {
				choose(form, "openFileDialogSelectHex", "/home/user/blink.hex");
				Assert.Equal("/home/user/blink.hex", text(form, "textBoxHexFilePath"));
				Assert.Contains("-Uflash:w:\"/home/user/blink.hex\":i", text(form, "textBoxCommand"));
				
				choose(form, "openFileDialogAVRDUDE", "/usr/bin/avrdude");
				Assert.Equal("/usr/bin/avrdude", text(form, "textBoxAVRDudePath"));
				// Choosing avrdude leaves the hex box untouched.
				Assert.Equal("/home/user/blink.hex", text(form, "textBoxHexFilePath"));
			}
		}
		
		[Fact]
		public void programRunsAvrdudeThroughCmd () {
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// the tool's folder has a space, as the standard programs folder has
			string script = Path.Combine(folder, "my tools", "avrdude");
			Directory.CreateDirectory(Path.GetDirectoryName(script));
			string record = Path.Combine(folder, "words");
			// The script prints each argument on its own line to a .part file and then renames it,
			// so the record appears only once it is complete.
			File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > " + record + ".part && mv " + record + ".part " + record + "\n");
			System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
			
			string stubs = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(stubs, "stubs"))) {
				// The trailing '/' is trimmed so GetDirectoryName climbs one folder instead of
				// only dropping the slash.
				stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
			}
			stubs = Path.Combine(stubs, "stubs");
			using (var form = new formArduinoProgrammer()) {
				form.Controls["textBoxAVRDudePath"].Text = script;
				form.Controls["textBoxHexFilePath"].Text = "my file.hex";
				// The stubs folder comes first in PATH, ahead of the real folders, using ':' as
				// the separator.
				program(form, stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
				// The record is polled up to 100 times at 100 ms each, about 10 seconds in all.
				for (int i = 0; i < 100 && !File.Exists(record); i++) {
					Thread.Sleep(100);
				}
				// The quotes are gone, so "my file.hex" arrives as one argument even though it
				// contains a space.
				Assert.Equal(new[] { "-F", "-v", "-pm168", "-cstk500v1", "-P\\.COM4", "-b19200", "-D", "-Uflash:w:my file.hex:i" },
					File.ReadAllLines(record));
				Assert.DoesNotContain("Error", text(form, "textBoxOutput"));
			}
			Directory.Delete(folder, true);
		}
		
		[Fact]
		public void programWithoutCmdReportsError () {
			using (var form = new formArduinoProgrammer()) {
				// With PATH holding only the temp folder, cmd is not found, and the failure goes
				// to the output box.
				program(form, Path.GetTempPath());
				string output = text(form, "textBoxOutput");
				Assert.StartsWith(tips, output);
				Assert.Contains(Environment.NewLine + "Error executing cmd: ", output);
			}
		}
	}
}
