/*
 * Shows a login dialog for a serial connection and hands the chosen settings back to whoever
 * opened it. On load it lists the COM ports sorted by number and adds the device caption from
 * Windows Management Instrumentation (WMI) to each one. The ID and password boxes share handlers
 * that reject commas and overly long text. Enter in either box, or the Connect button, closes the
 * dialog with OK. The caller then reads PassValue, which removes the caption again and adds fixed
 * serial settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO.Ports;
using System.Management;

#pragma warning disable 1591
namespace LanvaTra
{
    public class Connect : System.Windows.Forms.Form
    {
        private System.Windows.Forms.CheckBox SerialLoginPWChkBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox SerialLoginPWTBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox SerialLoginIDTBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button SerialConnectBtn;
        private System.Windows.Forms.ComboBox SerialComPortCBox;
        /// <summary>
        /// Filled and returned by PassValue; every call overwrites and returns this same array.
        /// </summary>
        private string[] sendValue = new string[8];
        private System.ComponentModel.IContainer components = null;

        public Connect()
        {
            InitializeComponent();
        }

        private void Connect_Load(object sender, EventArgs e)
        {

            string[] PortNameList;

            try
            {
                //COM포트 이름 검색
                PortNameList = SerialPort.GetPortNames();

                //문자열 정렬
                for (int i = 0; i < PortNameList.Length; i++)
                {
                    // Selection-style sort on the number after "COM", so ports come out in numeric
                    // rather than text order: "COM10","COM3" compares 10 > 3 and swaps to
                    // "COM3","COM10".
                    for (int j = i + 1; j < PortNameList.Length; j++)
                    {
                        // A name whose tail is not a number makes Parse throw, which sends the
                        // whole load to the fallback list below.
                        if (Int32.Parse(PortNameList[i].Substring(3)) > Int32.Parse(PortNameList[j].Substring(3)))
                        {
                            string temp = PortNameList[j];
                            PortNameList[j] = PortNameList[i];
                            PortNameList[i] = temp;
                        }
                    }
                }

                //COM포트 상세정보 검색
                using (ManagementObjectSearcher Searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE PNPClass=\"Ports\""))
                using (ManagementObjectCollection Collection = Searcher.Get())
                {
                    foreach (var device in Collection)
                    {
                        // Disposes each WMI object once its caption has been checked.
                        using (device)
                        {
                            for (int i = 0; i < PortNameList.Length; i++)
                            {
                                // A device matches a port when its caption contains "(COMn)";
                                // break stops after the first port it matches.
                                if (device["Caption"].ToString().IndexOf("(" + PortNameList[i] + ")") >= 0)
                                {
                                    // Produces entries like "COM3: <caption>"; PassValue cuts
                                    // everything from the colon on.
                                    PortNameList[i] += ": " + device["Caption"].ToString();
                                    break;
                                }
                            }
                        }
                    }
                }

                SerialComPortCBox.DataSource = PortNameList;
                SerialComPortCBox.SelectedIndex = 0;
            }
            catch
            {
                // If anything above fails, including selecting index 0 of an empty port list,
                // offers COM1 through COM255 instead.
                PortNameList = new string[255];

                for (int i = 0; i < PortNameList.Length; i++)
                {
                    PortNameList[i] = "COM" + (i + 1).ToString();
                }

                SerialComPortCBox.DataSource = PortNameList;
                SerialComPortCBox.SelectedIndex = 0;
            }
        }

        private void SerialComPortCBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also runs when Load sets SelectedIndex, so the password box gets focus at startup.
            SerialLoginPWTBox.Focus();
        }

        private void SerialLoginPWChkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (SerialLoginPWChkBox.Checked) SerialLoginPWTBox.UseSystemPasswordChar = false;
            else SerialLoginPWTBox.UseSystemPasswordChar = true;
        }

        private void LoginTBox_TextChanged(object sender, EventArgs e)
        {
            TextBox TB = (TextBox)sender;
            Regex CommaRegex = new Regex(",");

            try
            {
                // Empty text, including the clear done by this same handler, is accepted.
                if (TB.Text == ""); //pass
                else if (CommaRegex.IsMatch(TB.Text))
                {
                    MessageBox.Show(this, "Cannot enter ' , ' ", "ERROR");
                    // Clearing the text raises TextChanged again, and that second call passes
                    // because the text is now empty.
                    TB.Text = "";
                }

                // MaxLength already limits typing to 16 characters; this catches text that gets
                // past that limit in other ways.
                if (TB.Text.Length > 16)
                {
                    MessageBox.Show(this, "Please enter no more than 16 characters.", "ERROR");
                    TB.Text = "";
                }
            }
            catch
            {
                TB.Text = "";
            }
        }

        private void StringTBox_GotFocus(object sender, EventArgs e)
        {
            TextBox ValueTBox = (TextBox)sender;

            try
            {
                ValueTBox.SelectAll();
            }
            catch
            {
                //pass
            }
        }

        private void LoginTBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in either login box closes the dialog with OK, the same as the Connect button.
            if (e.KeyCode == Keys.Enter) DialogResult = DialogResult.OK;
        }

        private void SerialConnectBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Layout: [0] port name, [1] baud, [2] data bits, [3] parity, [4] stop bits, [5] role ("0"
        /// = client), [6] ID, [7] password.
        /// </summary>
        public string[] PassValue
        {
            get
            {
                //COMM INFO
                if (SerialComPortCBox.Text.IndexOf(':') >= 0)
                    sendValue[0] = SerialComPortCBox.Text.Substring(0, SerialComPortCBox.Text.IndexOf(':')); 
                else
                    sendValue[0] = SerialComPortCBox.Text; 

                // Fixed settings of 115200 baud, 8 data bits, no parity and one stop bit.
                sendValue[1] = "115200";
                sendValue[2] = "8";
                sendValue[3] = "None";
                sendValue[4] = "One";

                //type (0=Client, 1=Server)
                sendValue[5] = "0";


                //login info
                sendValue[6] = SerialLoginIDTBox.Text;
                sendValue[7] = SerialLoginPWTBox.Text;

                return sendValue;
            }
        }

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only during explicit disposal and only if it was
            // created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.SerialLoginPWChkBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SerialLoginPWTBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SerialLoginIDTBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SerialConnectBtn = new System.Windows.Forms.Button();
            this.SerialComPortCBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // SerialLoginPWChkBox
            // 
            this.SerialLoginPWChkBox.AutoSize = true;
            this.SerialLoginPWChkBox.Location = new System.Drawing.Point(121, 144);
            this.SerialLoginPWChkBox.Name = "SerialLoginPWChkBox";
            this.SerialLoginPWChkBox.Size = new System.Drawing.Size(56, 16);
            this.SerialLoginPWChkBox.TabIndex = 103;
            this.SerialLoginPWChkBox.Text = "Show";
            this.SerialLoginPWChkBox.UseVisualStyleBackColor = true;
            this.SerialLoginPWChkBox.CheckedChanged += new System.EventHandler(this.SerialLoginPWChkBox_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 113);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 12);
            this.label2.TabIndex = 107;
            this.label2.Text = "Password";
            // 
            // SerialLoginPWTBox
            // 
            this.SerialLoginPWTBox.Location = new System.Drawing.Point(121, 109);
            this.SerialLoginPWTBox.MaxLength = 16;
            this.SerialLoginPWTBox.Name = "SerialLoginPWTBox";
            this.SerialLoginPWTBox.Size = new System.Drawing.Size(133, 21);
            this.SerialLoginPWTBox.TabIndex = 102;
            this.SerialLoginPWTBox.UseSystemPasswordChar = true;
            this.SerialLoginPWTBox.TextChanged += new System.EventHandler(this.LoginTBox_TextChanged);
            this.SerialLoginPWTBox.GotFocus += new System.EventHandler(this.StringTBox_GotFocus);
            this.SerialLoginPWTBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LoginTBox_KeyDown);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(79, 78);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 12);
            this.label3.TabIndex = 106;
            this.label3.Text = "ID";
            // 
            // SerialLoginIDTBox
            // 
            this.SerialLoginIDTBox.Location = new System.Drawing.Point(121, 74);
            this.SerialLoginIDTBox.MaxLength = 16;
            this.SerialLoginIDTBox.Name = "SerialLoginIDTBox";
            this.SerialLoginIDTBox.Size = new System.Drawing.Size(133, 21);
            this.SerialLoginIDTBox.TabIndex = 101;
            this.SerialLoginIDTBox.Text = "cs428";
            this.SerialLoginIDTBox.TextChanged += new System.EventHandler(this.LoginTBox_TextChanged);
            this.SerialLoginIDTBox.GotFocus += new System.EventHandler(this.StringTBox_GotFocus);
            this.SerialLoginIDTBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LoginTBox_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(41, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 12);
            this.label1.TabIndex = 105;
            this.label1.Text = "ComPort";
            // 
            // SerialConnectBtn
            // 
            this.SerialConnectBtn.Location = new System.Drawing.Point(107, 179);
            this.SerialConnectBtn.Name = "SerialConnectBtn";
            this.SerialConnectBtn.Size = new System.Drawing.Size(75, 23);
            this.SerialConnectBtn.TabIndex = 104;
            this.SerialConnectBtn.Text = "Connect";
            this.SerialConnectBtn.UseVisualStyleBackColor = true;
            this.SerialConnectBtn.Click += new System.EventHandler(this.SerialConnectBtn_Click);
            // 
            // SerialComPortCBox
            // 
            this.SerialComPortCBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SerialComPortCBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.SerialComPortCBox.FormattingEnabled = true;
            this.SerialComPortCBox.Location = new System.Drawing.Point(121, 39);
            this.SerialComPortCBox.Name = "SerialComPortCBox";
            this.SerialComPortCBox.Size = new System.Drawing.Size(150, 20);
            this.SerialComPortCBox.TabIndex = 100;
            this.SerialComPortCBox.SelectedIndexChanged += new System.EventHandler(this.SerialComPortCBox_SelectedIndexChanged);
            // 
            // Connect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 229);
            this.Controls.Add(this.SerialLoginPWChkBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.SerialLoginPWTBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.SerialLoginIDTBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SerialConnectBtn);
            this.Controls.Add(this.SerialComPortCBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Connect";
            this.Text = "Connect";
            this.Load += new System.EventHandler(this.Connect_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
