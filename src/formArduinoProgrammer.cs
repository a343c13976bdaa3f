/*
 * Builds an avrdude command line from a port, a hex file path and a tool path, and runs it in a
 * cmd window. Editing the port, hex path or tool path calls update, which rewrites the argument
 * box; each change to that box then refreshes the read-only command preview. The Program button
 * runs cmd with the tool path and whatever the argument box holds at that moment. The Browse
 * buttons open file dialogs that write the chosen path into a text box, which starts the same
 * rebuild.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ArduinoProgrammer
{
	/// <summary>
	/// A Form to program arduino.
	/// </summary>
	public class formArduinoProgrammer : System.Windows.Forms.Form {
		
		//Class Data -----------------------------------------------------------
			
		//Internal Members
		IContainer components;
		
		Button   buttonSelectHexFile;
		TextBox  textBoxHexFilePath;
		OpenFileDialog openFileDialogSelectHex;
		Button   buttonProgram;
		Label    labelHexFilePath;
		Label    labelPort;
		TextBox  textBoxPort;
		TextBox  textBoxOutput;
		Label    labelOutput;
		/// <summary>
		/// The user can edit this box, but update overwrites any hand edits the next time the port,
		/// hex path or tool path changes.
		/// </summary>
		TextBox  textBoxArguments;
		Label    labelArguments;
		Label    labelAVRDudePath;
		TextBox  textBoxAVRDudePath;
		Label    labelCommand;
		TextBox  textBoxCommand;
		Button   buttonSelectAVRDUDEPath;
		OpenFileDialog openFileDialogAVRDUDE;
		
		//Methods --------------------------------------------------------------
		
		/// <summary>
		/// Create a new ArduinoProgrammer Form.
		/// </summary>
		public formArduinoProgrammer () {
			
			//desinger method
			InitializeComponent();
			
			//initialize members
			this.update();
			
			//explain UI
			this.textBoxOutput.Clear();
			this.textBoxOutput.Text += "Not Working?" + Environment.NewLine;
			this.textBoxOutput.Text += "Don't forget to reset your Arduino immediately before programming!";
			this.textBoxOutput.Text += "  If the program looks like it's frozen, it's probably not.  If AVRDude ";
			this.textBoxOutput.Text += "is have trouble communicating with your board it can take a few minutes ";
			this.textBoxOutput.Text += "before it times out and stops trying.  To debug you can copy this text from ";
			// The text ends with a blank line, so errors appended later by the Program handler
			// start on their own line.
			this.textBoxOutput.Text += "the command box and make sure you can run it in your own windows console window." + Environment.NewLine + Environment.NewLine;
		}
		
		/// <summary>
		/// Update options.
		/// </summary>
		void update () {
			//Update Arguments
			textBoxArguments.Text = "";
			// With the defaults COM4 and file.hex, the result is -F -v -pm168 -cstk500v1
			// -P\\.\COM4 -b19200 -D -Uflash:w:"file.hex":i, with the hex path quoted so spaces
			// survive.
			textBoxArguments.Text += "-F -v -pm168 -cstk500v1 -P\\\\.\\";
			textBoxArguments.Text += textBoxPort.Text;
			textBoxArguments.Text += " -b19200 -D -Uflash:w:\"";
			textBoxArguments.Text += textBoxHexFilePath.Text;
			textBoxArguments.Text += "\":i";
		}
		
		/// <summary>
		/// Program the arduino
		/// </summary>
		void onClickButtonProgram (object sender, EventArgs e) {
			//create new process
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			
			//configure process
			process.StartInfo.FileName = "cmd"; //start command prompt
			// The tool path is quoted so a path with spaces stays one word. The @ before it
			// keeps cmd from stripping the first and the last quote of the line.
			process.StartInfo.Arguments = "/K@\"" + this.textBoxAVRDudePath.Text +  
				"\" " + this.textBoxArguments.Text; //provide arguments
				//use /K rather than /C to keep console open
			
			//execute command
			try {
				// If cmd cannot be started, the error goes into the output box instead of escaping
				// the click handler.
				process.Start();
			} catch (Exception f) {
				this.textBoxOutput.Text += "Error executing cmd: " + f.Message + Environment.NewLine + Environment.NewLine;
			}
			
			//release process handle, cmd keeps running
			process.Dispose();
		}
		
		void onTextChangedTextBoxPort (object sender, EventArgs e) {
			update();
		}
		
		void onTextChangedTextBoxFilePath (object sender, EventArgs e) {
			update();
		}
		
		/// <summary>
		/// The tool path is not part of the arguments, but update clears and refills the argument
		/// box. That change fires onTextChangedArguments, which rebuilds the command preview with
		/// the new path.
		/// </summary>
		void onTextChangedAVRDudePath (object sender, EventArgs e) {
			update();
		}
		
		void onTextChangedArguments (object sender, EventArgs e) {
			//Update Command
			textBoxCommand.Text = textBoxAVRDudePath.Text
								+ " " + textBoxArguments.Text;
		}
		
		void onClickButtonSelectFile (object sender, EventArgs e) {
			//open file dialog
			openFileDialogSelectHex.ShowDialog();
		}
		
		/// <summary>
		/// FileOk fires only when the user confirms a file, so cancelling leaves the path
		/// unchanged.
		/// </summary>
		void onFileSelected (object sender, CancelEventArgs e) {
			//add file name from selected file
			textBoxHexFilePath.Text = openFileDialogSelectHex.FileName;
		}
		
		void onClickSelectAVRDudePath (object sender, EventArgs e) {
			//open file dialog
			this.openFileDialogAVRDUDE.ShowDialog();
		}
		
		void onAVRDUDEFileSelected (object sender, CancelEventArgs e) {
			//add file name from selected file
			textBoxAVRDudePath.Text = openFileDialogAVRDUDE.FileName;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose (disposing);
		}
		
		#region DIALOGUE DESIGNER
		
		/// <summary>
		/// Each default Text is set before its TextChanged handler is attached, so the defaults
		/// don't trigger update. The constructor therefore calls update itself.
		/// </summary>
		void InitializeComponent()
		{
			this.buttonSelectHexFile = new System.Windows.Forms.Button();
			this.textBoxHexFilePath = new System.Windows.Forms.TextBox();
			this.openFileDialogSelectHex = new System.Windows.Forms.OpenFileDialog();
			this.buttonProgram = new System.Windows.Forms.Button();
			this.labelHexFilePath = new System.Windows.Forms.Label();
			this.labelPort = new System.Windows.Forms.Label();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.textBoxOutput = new System.Windows.Forms.TextBox();
			this.labelOutput = new System.Windows.Forms.Label();
			this.textBoxArguments = new System.Windows.Forms.TextBox();
			this.labelArguments = new System.Windows.Forms.Label();
			this.labelAVRDudePath = new System.Windows.Forms.Label();
			this.textBoxAVRDudePath = new System.Windows.Forms.TextBox();
			this.labelCommand = new System.Windows.Forms.Label();
			this.textBoxCommand = new System.Windows.Forms.TextBox();
			this.buttonSelectAVRDUDEPath = new System.Windows.Forms.Button();
			this.openFileDialogAVRDUDE = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			//
			// buttonSelectHexFile
			//
			this.buttonSelectHexFile.Location = new System.Drawing.Point(625, 39);
			this.buttonSelectHexFile.Name = "buttonSelectHexFile";
			this.buttonSelectHexFile.Size = new System.Drawing.Size(75, 23);
			this.buttonSelectHexFile.TabIndex = 0;
			this.buttonSelectHexFile.Text = "Browse";
			this.buttonSelectHexFile.UseVisualStyleBackColor = true;
			this.buttonSelectHexFile.Click += new System.EventHandler(this.onClickButtonSelectFile);
			//
			// textBoxHexFilePath
			//
			this.textBoxHexFilePath.Location = new System.Drawing.Point(153, 41);
			this.textBoxHexFilePath.Name = "textBoxHexFilePath";
			this.textBoxHexFilePath.Size = new System.Drawing.Size(466, 20);
			this.textBoxHexFilePath.TabIndex = 1;
			this.textBoxHexFilePath.Text = "file.hex";
			this.textBoxHexFilePath.TextChanged += new System.EventHandler(this.onTextChangedTextBoxFilePath);
			//
			// openFileDialogSelectHex
			//
			this.openFileDialogSelectHex.Filter = "Hex files|*.hex|All files|*.*";
			this.openFileDialogSelectHex.FileOk += new System.ComponentModel.CancelEventHandler(this.onFileSelected);
			//
			// buttonProgram
			//
			this.buttonProgram.Location = new System.Drawing.Point(153, 12);
			this.buttonProgram.Name = "buttonProgram";
			this.buttonProgram.Size = new System.Drawing.Size(466, 23);
			this.buttonProgram.TabIndex = 2;
			this.buttonProgram.Text = "Program";
			this.buttonProgram.UseVisualStyleBackColor = true;
			this.buttonProgram.Click += new System.EventHandler(this.onClickButtonProgram);
			//
			// labelHexFilePath
			//
			this.labelHexFilePath.AutoSize = true;
			this.labelHexFilePath.Location = new System.Drawing.Point(74, 44);
			this.labelHexFilePath.Name = "labelHexFilePath";
			this.labelHexFilePath.Size = new System.Drawing.Size(73, 13);
			this.labelHexFilePath.TabIndex = 3;
			this.labelHexFilePath.Text = "Hex File Path:";
			//
			// labelPort
			//
			this.labelPort.AutoSize = true;
			this.labelPort.Location = new System.Drawing.Point(118, 70);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(29, 13);
			this.labelPort.TabIndex = 4;
			this.labelPort.Text = "Port:";
			//
			// textBoxPort
			//
			this.textBoxPort.Location = new System.Drawing.Point(153, 67);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Size = new System.Drawing.Size(75, 20);
			this.textBoxPort.TabIndex = 5;
			this.textBoxPort.Text = "COM4";
			this.textBoxPort.TextChanged += new System.EventHandler(this.onTextChangedTextBoxPort);
			//
			// textBoxOutput
			//
			this.textBoxOutput.Location = new System.Drawing.Point(153, 172);
			this.textBoxOutput.Multiline = true;
			this.textBoxOutput.Name = "textBoxOutput";
			this.textBoxOutput.ReadOnly = true;
			this.textBoxOutput.Size = new System.Drawing.Size(547, 122);
			this.textBoxOutput.TabIndex = 6;
			//
			// labelOutput
			//
			this.labelOutput.AutoSize = true;
			this.labelOutput.Location = new System.Drawing.Point(109, 175);
			this.labelOutput.Name = "labelOutput";
			this.labelOutput.Size = new System.Drawing.Size(42, 13);
			this.labelOutput.TabIndex = 8;
			this.labelOutput.Text = "Output:";
			//
			// textBoxArguments
			//
			this.textBoxArguments.Location = new System.Drawing.Point(153, 119);
			this.textBoxArguments.Name = "textBoxArguments";
			this.textBoxArguments.Size = new System.Drawing.Size(547, 20);
			this.textBoxArguments.TabIndex = 9;
			this.textBoxArguments.TextChanged += new System.EventHandler(this.onTextChangedArguments);
			//
			// labelArguments
			//
			this.labelArguments.AutoSize = true;
			this.labelArguments.Location = new System.Drawing.Point(31, 122);
			this.labelArguments.Name = "labelArguments";
			this.labelArguments.Size = new System.Drawing.Size(116, 13);
			this.labelArguments.TabIndex = 10;
			this.labelArguments.Text = "AVRDUDE Arguments:";
			//
			// labelAVRDudePath
			//
			this.labelAVRDudePath.AutoSize = true;
			this.labelAVRDudePath.Location = new System.Drawing.Point(59, 96);
			this.labelAVRDudePath.Name = "labelAVRDudePath";
			this.labelAVRDudePath.Size = new System.Drawing.Size(88, 13);
			this.labelAVRDudePath.TabIndex = 11;
			this.labelAVRDudePath.Text = "AVRDUDE Path:";
			//
			// textBoxAVRDudePath
			//
			this.textBoxAVRDudePath.Location = new System.Drawing.Point(153, 93);
			this.textBoxAVRDudePath.Name = "textBoxAVRDudePath";
			this.textBoxAVRDudePath.Size = new System.Drawing.Size(466, 20);
			this.textBoxAVRDudePath.TabIndex = 12;
			this.textBoxAVRDudePath.Text = "avrdude";
			this.textBoxAVRDudePath.TextChanged += new System.EventHandler(this.onTextChangedAVRDudePath);
			//
			// labelCommand
			//
			this.labelCommand.AutoSize = true;
			this.labelCommand.Location = new System.Drawing.Point(51, 149);
			this.labelCommand.Name = "labelCommand";
			this.labelCommand.Size = new System.Drawing.Size(96, 13);
			this.labelCommand.TabIndex = 13;
			this.labelCommand.Text = "Command To Run:";
			//
			// textBoxCommand
			//
			this.textBoxCommand.Location = new System.Drawing.Point(153, 146);
			this.textBoxCommand.Name = "textBoxCommand";
			this.textBoxCommand.ReadOnly = true;
			this.textBoxCommand.Size = new System.Drawing.Size(547, 20);
			this.textBoxCommand.TabIndex = 14;
			//
			// buttonSelectAVRDUDEPath
			//
			this.buttonSelectAVRDUDEPath.Location = new System.Drawing.Point(625, 91);
			this.buttonSelectAVRDUDEPath.Name = "buttonSelectAVRDUDEPath";
			this.buttonSelectAVRDUDEPath.Size = new System.Drawing.Size(75, 23);
			this.buttonSelectAVRDUDEPath.TabIndex = 15;
			this.buttonSelectAVRDUDEPath.Text = "Browse";
			this.buttonSelectAVRDUDEPath.UseVisualStyleBackColor = true;
			this.buttonSelectAVRDUDEPath.Click += new System.EventHandler(this.onClickSelectAVRDudePath);
			//
			// openFileDialogAVRDUDE
			//
			this.openFileDialogAVRDUDE.FileName = "openFileDialogAVRDUDE";
			this.openFileDialogAVRDUDE.Filter = "Executable files|*.exe|All files|*.*";
			this.openFileDialogAVRDUDE.FileOk += new System.ComponentModel.CancelEventHandler(this.onAVRDUDEFileSelected);
			//
			// formArduinoProgrammer
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(712, 306);
			this.Controls.Add(this.buttonSelectAVRDUDEPath);
			this.Controls.Add(this.textBoxCommand);
			this.Controls.Add(this.labelCommand);
			this.Controls.Add(this.textBoxAVRDudePath);
			this.Controls.Add(this.labelAVRDudePath);
			this.Controls.Add(this.labelArguments);
			this.Controls.Add(this.textBoxArguments);
			this.Controls.Add(this.labelOutput);
			this.Controls.Add(this.textBoxOutput);
			this.Controls.Add(this.textBoxPort);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.labelHexFilePath);
			this.Controls.Add(this.buttonProgram);
			this.Controls.Add(this.textBoxHexFilePath);
			this.Controls.Add(this.buttonSelectHexFile);
			this.Name = "formArduinoProgrammer";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Text = "Arduino Programmer";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
	}
	
}
