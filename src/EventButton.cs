/*
 * Turns a WPF Button into an on/off toggle: each click flips State, and every State change
 * repaints the background (light yellow when on, the button's original brush when off) and records
 * the UTC tick time of the change. MainWindow reads Value and State when it builds each packet.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BeAPart
{
    class EventButton 
    {
        public delegate void EventButtonHandler( EventButton btn );

        private Button button;
        /// <summary>
        /// Captured before any repaint, so turning the button off restores its look as first built.
        /// </summary>
        private Brush initBrush;
        private bool state;
        private int value;
        private long timestamp;

        public EventButtonHandler Click = new EventButtonHandler( c => { } );

        public EventButton( Button btn, int value )
        {
            state = false;
            this.value = value;
            this.button = btn;
            this.initBrush = btn.Background;
            btn.Click += Btn_Click;
            // Paints the initial off look and sets the first timestamp.
            Update();
        }

        public string Name
        {
            get { return button.Content.ToString(); }
        }

        public long TimeStamp
        {
            get { return timestamp; }
        }

        public int Value
        {
            get { return value; }
        }

        public bool State
        {
            get { return state; }
            set
            {
                state = value;
                Update();
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            State = !State;
        }

        private void Update()
        {
            button.Background = state ? Brushes.LightYellow : initBrush;
            timestamp = DateTime.UtcNow.Ticks;
        }
    }
}
