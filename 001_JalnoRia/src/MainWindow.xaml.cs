/*
 * Runs a test window against one modeler host. The constructor starts a client to that host on
 * port 29742. Each request button then builds its own BriviVia30003500Communication for the same
 * _address, sends one kind of request and appends the result to listBox1. Parameter buttons loop
 * over every member of an enum, so each key is asked for once and labeled with its enum name. Job
 * buttons read IDs from text boxes. The address and the list box contents are the only state kept
 * between clicks.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace JalnoRia
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Host used by the constructor and by every request handler, so changing it redirects all
        /// of them together.
        /// </summary>
        String _address = "modeler1.example";

		public MainWindow()
		{
			this.InitializeComponent();
			BriviVia30003500CommunicationSocketSecure.StartClient(_address, 29742, false);
        }

        private void btnTestAll_Click(object sender, RoutedEventArgs e)
        {
            // Runs only the string-parameter query, passing the same sender and event args on to
            // that handler.
            btnGetStrings_Click(sender, e);
        }

        private void btnClearListBox_Click(object sender, RoutedEventArgs e)
        {
            listBox1.Items.Clear();
        }

        private void btnGetStrings_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Enum.GetValues returns members sorted by value, so rows run from CSP_LOCAL_BUILD_MSG
            // (12) to CSP_NETWORK_MAC_ADDRESS (104). Each value is wrapped in quotes, so an empty
            // string shows as ''.
            foreach (JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS ePar in 
                Enum.GetValues(typeof(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS)))
            {
                string parSZ = pcom.GetModelerParameter(ePar);
                listBox1.Items.Add(Enum.GetName(typeof(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS), ePar) + " = '" + parSZ + "'");
            }
        }

        private void btnGetQueue_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Only the PENDING queue is requested. The returned object is added as is, so the list
            // box shows its ToString text.
            listBox1.Items.Add(pcom.GetModelerJobQueue(JalnoRiaEnums.PRINT_QUEUE_TYPES.PENDING));
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            listBox1.Items.Add(pcom.GetModelerJobStatusDataForAllJobs());
        }
        private void btnJobPromote_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Promote, demote and delete share this method and differ only in the TCP_CMD code,
            // here 0x16. Int32.Parse throws on empty or non-numeric text, so nothing is sent in
            // that case.
            pcom.JobFirstLastDelete((int)JalnoRiaEnums.TCP_CMD.Promote_Job, Int32.Parse(txtJobID.Text));
        }

        private void btnJobDemote_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Same call as promote, with Demote_Job (0x17) as the command code.
            pcom.JobFirstLastDelete((int)JalnoRiaEnums.TCP_CMD.Demote_Job, Int32.Parse(txtJobID.Text));
        }

        private void btnJobDelete_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Same call as promote, with Delete_Job (0x0B) as the command code.
            pcom.JobFirstLastDelete((int)JalnoRiaEnums.TCP_CMD.Delete_Job, Int32.Parse(txtJobID.Text));
        }

        private void btnGetModelerParameters_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            foreach (JalnoRiaEnums.MOD_INTERFACE ePar in
                Enum.GetValues(typeof(JalnoRiaEnums.MOD_INTERFACE)))
            {
                // This overload returns an int. All twenty members, MI_DEFAULT (0) through
                // MI_PRO_ENABLED (19), are requested in value order.
                int parInt = pcom.GetModelerParameter(ePar);
                listBox1.Items.Add(Enum.GetName(typeof(JalnoRiaEnums.MOD_INTERFACE), ePar) + " = '" + parInt + "'");
            }
        }

        private void btnJobStatus_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Parsing happens before any request, so bad text in txtJobID stops the handler before
            // the job query or the image download.
            BriviViaJobInformation jobInfo = pcom.GetJobInformation(Int32.Parse(txtJobID.Text));
            listBox1.Items.Add(jobInfo.ToString());
            //get the png image
            String pngFilePath = "c:\\AcquiredPNGFromModeler.png";
            // When the download fails, the error is shown and no image is loaded, so no file left
            // from an earlier job is shown as this job's preview.
            if (false == pcom.GetFile(jobInfo.BuildPreviewImageFilePath, pngFilePath)) { MessageBox.Show("Get PNG file '" + jobInfo.BuildPreviewImageFilePath + "' from modeler failed"); return; }
            // The preview is saved to one fixed local path and then loaded from it, so every job
            // status click uses the same file.
            Uri uriForImageFile = new Uri(pngFilePath, UriKind.Absolute);
            imgBoxJobPreview.Source = new BitmapImage(uriForImageFile);
            imgBoxJobPreview.InvalidateVisual();
        }

        private void btnJobMove_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            // Both IDs are parsed before the call, so bad text in either box stops the move before
            // anything is sent.
            pcom.JobMove(Int32.Parse(txtJobMoveJobID.Text),Int32.Parse(txtJobMovePrecedeID.Text));
        }

        private void btnGetSecureStrings_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            foreach (JalnoRiaEnums.SECURE_STRING_PARAMETER ePar in
                Enum.GetValues(typeof(JalnoRiaEnums.SECURE_STRING_PARAMETER)))
            {
                // Reads the four secure string keys, 0 to 3, and lists each one with its name.
                string parSZ = pcom.GetModelerParameter(ePar);
                listBox1.Items.Add(Enum.GetName(typeof(JalnoRiaEnums.SECURE_STRING_PARAMETER), ePar) + " = '" + parSZ + "'");
            }
        }

        private void btnGetSecureInts_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            foreach (JalnoRiaEnums.SECURE_INT_PARAMETER ePar in
                Enum.GetValues(typeof(JalnoRiaEnums.SECURE_INT_PARAMETER)))
            {
                // Reads the three secure int keys, 0 to 2. The values are shown as plain numbers
                // even for EMAIL_OPTIONS, whose value is a set of bit flags.
                int parInt = pcom.GetModelerParameter(ePar);
                listBox1.Items.Add(Enum.GetName(typeof(JalnoRiaEnums.SECURE_INT_PARAMETER), ePar) + " = '" + parInt + "'");
            }
        }

        private void btnOnline_Click(object sender, RoutedEventArgs e)
        {
            BriviVia30003500Communication pcom = new BriviVia30003500Communication(_address);
            pcom.SendCommand(JalnoRiaButtonEnums.BUTTON.BTN_ONLINE);
        }
    }
}
