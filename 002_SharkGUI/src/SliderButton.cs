/*
 * Draws an On/Off toggle as a thumb that slides between x = 0 and x = 45. It raises
 * ButtonOnStateChanged only when the state actually flips. Dragging moves the thumb and relabels
 * it live, but changes no state. Pressing the mouse jumps the thumb to the opposite end. Releasing
 * it snaps the thumb to whichever end is nearer, using the midpoint 22.5, and commits that state.
 * The OnState setter uses the same two snapping methods.
 */
namespace SharkGUI {
    

    public partial class SliderButton : global::System.Windows.Controls.UserControl {
        
        private const double m_SliderXMinPos = 0.0;
        private const double m_SliderXMaxPos = 45;

		public event SliderButtonEventHandler ButtonOnStateChanged;

        private double m_SliderPos;
        private bool m_OnState;
        /// <summary>
        /// Gets and Sets the Button Toggle State: True== "On"; False == "Off" 
        /// </summary>
        public bool OnState
        {
            get { return m_OnState; }
            set
            {
                // Set*State updates m_OnState itself, so a real change still raises the event.
                if (value)
                {
                    SetOnState();
                }
                else
                {
                    SetOffState();
                } 
            }
        }

        /// <summary>
        /// The SliderButton constuctor 
        /// </summary>
        public SliderButton()
        {
            this.InitializeComponent();
        }

        private void SliderXThumb_DragDelta(object sender, global::System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {

            double HChange = e.HorizontalChange;

            // The change is cut so the position stays within 0..45, e.g. at 40 a change of +10
            // becomes +5 and the thumb ends at 45.
            if (m_SliderPos + HChange > m_SliderXMaxPos)
            {
                HChange = (m_SliderXMaxPos - m_SliderPos);
            }
            else if (m_SliderPos + HChange < m_SliderXMinPos)
            {
                HChange = (0-m_SliderPos);
            }
         
            m_SliderPos = m_SliderPos + HChange;

            SliderXThumb.RenderTransform = new System.Windows.Media.TranslateTransform(m_SliderPos, 0);
            
            // The label mirrors the half the thumb is in, using the same margins as the committed
            // states; m_OnState is left for mouse-up.
            if (m_SliderPos > (m_SliderXMaxPos / 2))
            {
                var margin = tbxSlider.Margin;
                margin.Left = 15;
                tbxSlider.Margin = margin;
                tbxSlider.Text = "On";
            }
            else
            {
                var margin = tbxSlider.Margin;
                margin.Left = 30;
                tbxSlider.Margin = margin;
                tbxSlider.Text = "Off";
            }
        }

        private void SliderXThumb_PreviewMouseLeftButtonUp(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
        {
            // Commits whichever end is nearer, so a drag released at 30 turns the toggle On and
            // one released at 20 turns it Off.
            if (m_SliderPos > (m_SliderXMaxPos / 2))
            {
                SetOnState();
            }
            else
            {
                SetOffState();
            }
        }

        private void SetOnState()
        {
            m_SliderPos = m_SliderXMaxPos;
            SliderXThumb.RenderTransform = new System.Windows.Media.TranslateTransform(m_SliderPos, 0);
            var margin = tbxSlider.Margin;
            margin.Left = 15;
            tbxSlider.Margin = margin;
            tbxSlider.Text = "On";

            // The event fires only on a real change, so re-setting the same state raises nothing.
            if (!m_OnState)
            {
                m_OnState = true;
                if (ButtonOnStateChanged != null)
                    ButtonOnStateChanged(this, m_OnState);
            }
        }

        private void SetOffState()
        {
            m_SliderPos = m_SliderXMinPos;
            SliderXThumb.RenderTransform = new System.Windows.Media.TranslateTransform(m_SliderPos, 0);
            var margin = tbxSlider.Margin;
            margin.Left = 30;
            tbxSlider.Margin = margin;
            tbxSlider.Text = "Off";
            if (m_OnState)
            {
                m_OnState = false;
                if (ButtonOnStateChanged != null)
                    ButtonOnStateChanged(this, m_OnState);
            }

        }

        private void SliderXThumb_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A press flips to the opposite end at once; the following mouse-up then finds the
            // thumb there and keeps it without raising a second event.
            if (m_SliderPos > (m_SliderXMaxPos / 2))
            {
                SetOffState();
            }
            else
            {
                SetOnState();
            }
        }
    }
}
