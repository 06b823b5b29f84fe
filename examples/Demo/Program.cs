/*
 * A WinForms example form. A number field is filtered as it is typed, by the mode chosen in a
 * combo box. The value is saved to and reloaded from a settings file beside the executable, and
 * status text is printed to a bottom label through one helper. An Update button hands the four
 * command-line arguments to CUpdate, which reports its start, download percentage and a result
 * byte back through callbacks.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SELVARIA;

namespace Demo
{
    // The library's example: a filtered number field saved with CScript, a
    // typewriter status line, and an Update button for CUpdate.
    // Start: Demo.exe [SERVER APPNAME APPPATH MD5]
    public class DemoForm : Form
    {
        /// <summary>
        /// Kept beside the executable, so the same file is read at load and rewritten on every
        /// save.
        /// </summary>
        private readonly string m_sConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo.cfg");
        private readonly string[] m_sArgs;

        private readonly CStepLabel m_pStatus = new CStepLabel { Dock = DockStyle.Bottom, Height = 24 };
        private readonly ComboBox m_pMode = new ComboBox { Left = 10, Top = 10, Width = 140, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Not readonly because the filters take it by ref, which C# allows for a readonly field
        /// only inside the constructor.
        /// </summary>
        private TextBox m_pField = new TextBox { Left = 160, Top = 10, Width = 150 };
        //============================================================================
        public DemoForm(string[] _sArgs)
        {
            m_sArgs = _sArgs;
            Text = "SELVARIA Demo";
            Width = 340;
            Height = 150;

            // Each item's Value tells OnFieldChanged whether to allow only whole numbers; index 0
            // makes Decimal the starting mode.
            m_pMode.Items.Add(new ComboboxItem { Text = "Decimal", Value = false });
            m_pMode.Items.Add(new ComboboxItem { Text = "Whole number", Value = true });
            m_pMode.SelectedIndex = 0;
            m_pField.TextChanged += OnFieldChanged;

            var pSave = new Button { Text = "Save", Left = 10, Top = 45, Width = 140 };
            pSave.Click += OnSave;

            // Enabled only with exactly four arguments, because OnUpdate indexes 0 through 3
            // without checking.
            var pUpdate = new Button { Text = "Update", Left = 160, Top = 45, Width = 150, Enabled = _sArgs.Length == 4 };
            pUpdate.Click += OnUpdate;

            Controls.AddRange(new Control[] { m_pMode, m_pField, pSave, pUpdate, m_pStatus });
            Load += OnLoad;
        }
        //============================================================================
        private void OnLoad(object sender, EventArgs e)
        {
            m_pStatus.Init();

            var pScript = new CScript(m_sConfig);
            // A missing or empty file leaves the field blank instead of reading a key.
            if (pScript.StartReadIfExist() && !pScript.IsEmpty())
                m_pField.Text = pScript.ReadString("Value");

            Status("Hello! Type a number.");
        }
        //============================================================================
        private void Status(string _sText)
            => m_pStatus.Print(_sText);
        //============================================================================
        private void OnFieldChanged(object sender, EventArgs e)
        {
            // Switching the mode filters only the next edit; text already in the field stays as it
            // is.
            if ((bool)((ComboboxItem)m_pMode.SelectedItem).Value)
                CPublic.OnChangeTextBoxUInt(ref m_pField);
            else
                CPublic.OnChangeTextBox(ref m_pField);
        }
        //============================================================================
        private void OnSave(object sender, EventArgs e)
        {
            // StartWrite starts the file afresh, so each save holds only the comment and the one
            // Value line.
            var pScript = new CScript(m_sConfig);
            pScript.StartWrite();
            pScript.WriteComment(" SELVARIA demo settings");
            pScript.WrireData("Value", m_pField.Text);
            pScript.Close();

            CPublic.MSGComp("Demo", "Saved to " + m_sConfig);
        }
        //============================================================================
        private void OnUpdate(object sender, EventArgs e)
        {
            CUpdate.Server = m_sArgs[0];
            // Arguments follow the usage line: name, path, then checksum. The callbacks report the
            // result, the start and the download percentage.
            CUpdate.Update(m_sArgs[1], m_sArgs[2], m_sArgs[3], true, "",
                           OnUpdateComplete, () => Status("Update started"), b => Status("Downloading: " + b + "%"));
        }
        //============================================================================
        private void OnUpdateComplete(byte _bResult)
        {
            Status("Update finished: " + _bResult);

            // 0 counts as success; 1 means failure, and any other non-zero value is reported as a
            // cancel.
            if (_bResult != 0)
                CPublic.ErrorBox("Demo", _bResult == 1 ? "The update failed." : "The update was cancelled.");
        }
        //============================================================================
        [STAThread]
        static void Main(string[] _sArgs)
        {
            Application.EnableVisualStyles();
            Application.Run(new DemoForm(_sArgs));
        }
    }
}
