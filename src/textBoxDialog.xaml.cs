/*
 * A modal WPF prompt that shows a message above a text box; ShowMe blocks until the window closes
 * and returns the typed text only if OK was clicked.
 */
using System.Windows;

namespace galmeTec {
    public partial class textBoxDialog : Window {

        /// <summary>
        /// Stays null unless the OK handler runs, so callers can read null as cancel or window
        /// closed.
        /// </summary>
        public string result;
        string _message;

        public textBoxDialog(string Message) { //only gets message
            _message = Message;
            this.Title = "";
            // The named controls exist only after InitializeComponent, so they are filled in
            // afterwards.
            InitializeComponent();
            textBlock1.Text = _message;
            textBox1.Text = "";
        }
        public textBoxDialog(string defaultEntry, string Message, string caption) { //default value, message, and caption
            _message = Message;
            InitializeComponent();
            textBlock1.Text = _message;
            this.Title = caption;
            textBox1.Text = defaultEntry;
        }

        private void button1_Click(object sender, RoutedEventArgs e){//ok button
            result = textBox1.Text;
            this.Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e){//cancel button
            this.Close();
        }

        public string ShowMe()
        {
          // ShowDialog blocks until Close, so result is read after any button handler has run.
          this.ShowDialog();
          return result;
        }
    }
}
