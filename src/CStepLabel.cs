/*
 * A Label that animates its text. Print types the stored text one character per timer tick; with
 * MustDeleted set, it then holds the text for TimeLife milliseconds and erases it one character
 * per tick. OnTimer runs this as a small state machine driven by a Windows Forms timer, whose
 * interval switches between TimePrint, TimeLife and TimeDelete. The hiding Text property holds the
 * target text, while base.Text is what is shown. Init must be called before Print or Delete, which
 * otherwise show an error box and do nothing.
 */
using System.Windows.Forms;
using System;

namespace SELVARIA
{
    public class CStepLabel : Label
    {

        /// <summary>
        /// DEFAULT is idle, PRINT adds characters, LIVE is the pause before erasing, and DELETE
        /// removes characters.
        /// </summary>
        private enum State : byte
        {
            DEFAULT,
            PRINT,
            LIVE,
            DELETE
        }

        /// <summary>
        /// Text restored when an animation ends, so Print(string) shows a temporary message and
        /// afterwards leaves Text as it was.
        /// </summary>
        private string m_sTextBase;
        private string m_sText;
        private bool m_bMustDeleted;

        private int m_iTimePrint;
        private int m_iTimeDelete;
        private int m_iTimeLife;

        private State m_bState;
        private bool m_bInit;

        private Timer m_pTimer;
        //============================================================================
        new public string Text
        {
            get { return m_sText; }
            // Hides Label.Text rather than overriding it, so code holding this control as a Label
            // reads the displayed text. Before Init an assignment is shown at once; afterwards
            // only Print displays it.
            set
            { m_sText = value; if (!m_bInit) base.Text = m_sText; }
        }
        //============================================================================
        public bool MustDeleted
        {
            get { return m_bMustDeleted; }
            set { m_bMustDeleted = value; }
        }
        //============================================================================
        public int TimePrint
        {
            get { return m_iTimePrint; }
            set { m_iTimePrint = value; }
        }
        //============================================================================
        public int TimeDelete
        {
            get { return m_iTimeDelete; }
            set { m_iTimeDelete = value; }
        }
        //============================================================================
        public int TimeLife
        {
            get { return m_iTimeLife; }
            set { m_iTimeLife = value; }
        }
        //============================================================================
        public CStepLabel()
        {
            m_sText = m_sTextBase = "";
            m_bInit = false;
            // Until Init runs, the control shows this placeholder instead of Text.
            base.Text = "DevelopText";

            m_bState = State.DEFAULT;
            m_bMustDeleted = false;
            // Defaults in milliseconds: 70 per typed character, a 2300 pause, and 30 per erased
            // character. A five-character text with MustDeleted takes about 350 + 2300 + 150 ms.
            m_iTimeLife = 2300;
            m_iTimePrint = 70;
            m_iTimeDelete = 30;

            // A Windows Forms timer, so OnTimer runs on the UI thread and may change base.Text
            // directly.
            m_pTimer = new Timer();
            m_pTimer.Interval = m_iTimePrint;
            m_pTimer.Tick += new EventHandler(OnTimer);
            m_pTimer.Enabled = false;
        }
        //============================================================================
        public void Init()
        {
            base.Text = "";
            m_bInit = true;
        }
        //============================================================================
        private bool TestError()
        {
            if (!m_bInit)
            {
                CPublic.ErrorBox("AD.CStepLabel", "In the Form_Load event handler, initialize the \"" + this + "\" object with the init () function!\n\n" +
                                                  "В обработчике события Form_Load инициализируйте объект \"" + this + "\" функцией Init()!");
                return false;
            }
            return true;
        }
        //============================================================================
        public void Print()
        {
            if (!TestError())
                return;

            m_sTextBase = m_sText;
            // Restarts from an empty display; the first character appears one TimePrint interval
            // later.
            base.Text = "";
            m_bState = State.PRINT;
            m_pTimer.Interval = m_iTimePrint;
            m_pTimer.Start();
        }
        //============================================================================
        public void Print(string _sText)
        {
            if (!TestError())
                return;

            // The current text is saved before the new one replaces it, so it comes back when the
            // animation ends.
            m_sTextBase = m_sText;
            m_sText = _sText;
            base.Text = "";
            m_bState = State.PRINT;
            m_pTimer.Interval = m_iTimePrint;
            m_pTimer.Start();
        }
        //============================================================================
        public void Delete()
        {
            if (!TestError())
                return;

            // Erases whatever is shown, with no LIVE pause.
            m_bState = State.DELETE;
            m_pTimer.Interval = m_iTimeDelete;
            m_pTimer.Start();
        }
        //============================================================================
        private void OnTimer(object sender, EventArgs e)
        {
            switch (m_bState)
            {
                case State.PRINT:
                    // Adds the next character of m_sText. An empty m_sText finishes on the first
                    // tick.
                    if (base.Text.Length < m_sText.Length)
                        base.Text += m_sText[base.Text.Length].ToString();

                    if (base.Text.Length == m_sText.Length)
                    {
                        if (m_bMustDeleted)
                        {
                            // The full text stays up for one TimeLife interval, and the next tick
                            // moves to DELETE.
                            m_bState = State.LIVE;
                            m_pTimer.Interval = m_iTimeLife;
                        }
                        else
                        {
                            // Without MustDeleted the printed text stays on screen, while Text
                            // reverts to the saved value.
                            m_sText = m_sTextBase;
                            m_bState = State.DEFAULT;
                            m_pTimer.Enabled = false;
                        }
                    }
                    break;

                case State.LIVE:
                    m_bState = State.DELETE;
                    m_pTimer.Interval = m_iTimeDelete;
                    break;

                case State.DELETE:
                    if (base.Text.Length > 0)
                        base.Text = base.Text.Substring(0, base.Text.Length - 1);

                    // Once nothing is shown, the timer stops and Text reverts to the saved value.
                    if (base.Text.Length == 0)
                    {
                        m_pTimer.Stop();
                        m_sText = m_sTextBase;
                        m_bState = State.DEFAULT;
                    }
                    break;

                default: break;
            }
        }
        //============================================================================
    }

}
