/*
 * Provides a maintenance window whose three list items (maintenance position, HMS maintenance
 * position and purge) are enabled, shown and labelled from events raised by the MainThread and
 * SettingsThread singletons, which the constructor subscribes to. Every external handler re-posts
 * itself to the dispatcher before touching controls, so the events may arrive on any thread. Those
 * handlers alone write the isMaint, isHMSMaint and isPurging flags. The mouse handlers read the
 * flags to choose a command, confirm it through DLGMessageBox and send it via ButtonHandler. _Show
 * sizes the window over the owner's content row, and clicking the tools item hides it and raises
 * ShowDLGMainMaintenanceEvent.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalnoRia;

namespace SharkGUI
{
  /// <summary>
  /// Interaktionslogik für DLGToolsMaintenance.xaml
  /// </summary>
  public partial class DLGToolsMaintenance : Window, INotifyPropertyChanged
  {
    /// <summary>
    /// Backing delegate for PropertyChanged, changed only through the lock-free accessors below and
    /// invoked directly by the Message setter.
    /// </summary>
    private PropertyChangedEventHandler PropertyChangedEvent;
    /// <summary>
    /// Backing delegate for ShowDLGMainMaintenanceEvent, invoked when the tools item is clicked.
    /// </summary>
    private ShowDLGEventHandler PropertyShowDLGMainMaintenanceEvent;

    /// <summary>
    /// Sends the maintenance, HMS maintenance and purge commands once the user has chosen them.
    /// </summary>
    private ButtonHandler _buttonPush = new ButtonHandler();
    private MainThread _mainThread;
    private SettingsThread _settingsThread;
    private string m_Message = "";
    /// <summary>
    /// Set from the purge event; while true, exiting maintenance mode is refused and filling
    /// updates keep the purge item disabled.
    /// </summary>
    private bool isPurging;
    /// <summary>
    /// Mirrors the last maintenance value (greater than zero means active) and decides whether a
    /// click on the maintenance item enters or exits the mode.
    /// </summary>
    private bool isMaint;
    /// <summary>
    /// Mirrors the last HMS maintenance value and decides whether a click on the HMS item enters or
    /// exits.
    /// </summary>
    private bool isHMSMaint;

    /// <summary>
    /// A PropertyChanged event, raised to indicate that a settable part has changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      // Compare-and-swap loop: combines the handler into a snapshot and publishes it only if the
      // field still holds that snapshot; if another thread changed it meanwhile, CompareExchange
      // returns the newer value and the loop retries with it, so concurrent subscriptions are not
      // lost.
      add
      {
        PropertyChangedEventHandler handler = PropertyChangedEvent;
        PropertyChangedEventHandler assumed;
        do
        {
          assumed = handler;
          PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
          handler = Interlocked.CompareExchange(ref PropertyChangedEvent, value2, assumed);
        } while ((object)handler != (object)assumed);
      }
      // Same retry loop using Delegate.Remove; removing a handler that is not subscribed leaves
      // the delegate unchanged and the loop ends after one pass.
      remove
      {
        PropertyChangedEventHandler handler = PropertyChangedEvent;
        PropertyChangedEventHandler assumed;
        do
        {
          assumed = handler;
          PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
          handler = Interlocked.CompareExchange(ref PropertyChangedEvent, value2, assumed);
        } while ((object)handler != (object)assumed);
      }
    }

    /// <summary>
    /// Same lock-free add/remove scheme as PropertyChanged, for the request to show the main
    /// maintenance dialog.
    /// </summary>
    public event ShowDLGEventHandler ShowDLGMainMaintenanceEvent
    {
      add
      {
        ShowDLGEventHandler handler = PropertyShowDLGMainMaintenanceEvent;
        ShowDLGEventHandler assumed;
        do
        {
          assumed = handler;
          ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Combine(assumed, value);
          handler = Interlocked.CompareExchange(ref PropertyShowDLGMainMaintenanceEvent, value2, assumed);
        } while ((object)handler != (object)assumed);
      }
      remove
      {
        ShowDLGEventHandler handler = PropertyShowDLGMainMaintenanceEvent;
        ShowDLGEventHandler assumed;
        do
        {
          assumed = handler;
          ShowDLGEventHandler value2 = (ShowDLGEventHandler)Delegate.Remove(assumed, value);
          handler = Interlocked.CompareExchange(ref PropertyShowDLGMainMaintenanceEvent, value2, assumed);
        } while ((object)handler != (object)assumed);
      }
    }

    #region Construction
    /*****************************Constructor***********************************/
    public DLGToolsMaintenance()
    {
      this.InitializeComponent();
      // The shared MainThread instance supplies every status that drives the item states in this
      // window.
      _mainThread = MainThread.Instance;
      this._mainThread.MessageRecieved += new MessageRecievedDelegate(_mainThread_MessageRecieved);
      this._mainThread.StatusRecieved += new IntegerRecievedDelegate(_mainThread_modelerStatusRecieved);
      this._mainThread.PHFillingRecieved += new IntegerRecievedDelegate(_mainThread_PHFillingRecieved);
      this._mainThread.PHMaintRecieved += new IntegerRecievedDelegate(_mainThread_PHMaintRecieved);
      this._mainThread.PHPurgingRecieved += new IntegerRecievedDelegate(_mainThread_PHPurgingRecieved);
      this._mainThread.HMSMaintRecieved += new IntegerRecievedDelegate(_mainThread_HMSMaintRecieved);

      // The machine type decides which items are visible at all, independently of the modeler
      // status.
      _settingsThread = SettingsThread.Instance;
      _settingsThread.machinetypeRecieved += new MessageRecievedDelegate(_settingsThread_machinetypeRecieved);
    }

    /*****************************Show DLG***************************************/
    public void _Show(MainWindow Win)
    {
      // Owner must be set here because the click handlers cast it to MainWindow to parent their
      // message boxes.
      this.Owner = Win;
      this.Left = Win.Left;
      this.Width = Win.ActualWidth;
      // Places the window just below the owner's first grid row and makes it as tall as the second
      // row; e.g. owner Top 100 and row 0 height 80 give Top 180.
      this.Top = Win.Top + Win.MainGrid.RowDefinitions[0].ActualHeight;
      this.Height = Win.MainGrid.RowDefinitions[1].ActualHeight;

      // The middle title column takes the rest of the width: with an owner 1024 wide and outer
      // columns of 200 and 150, it gets 1024 − (200 + 150 + 10) = 664. The outer widths are read
      // as raw values, which are pixels only for absolute GridLengths.
      this.TitleGrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(Win.ActualWidth - ((TitleGrid.ColumnDefinitions.ElementAt(0).Width).Value + (TitleGrid.ColumnDefinitions.ElementAt(2).Width).Value + 10));
      // All three items start disabled; the status, filling and maintenance events enable them
      // later.
      this.lstboxMaintPurge.IsEnabled = false;
      this.lstboxMaintPos.IsEnabled = false;
      this.lstboxHMSMaintPos.IsEnabled = false;
      this.Show();// moved show() after size setting so it defaults to the size of the mainwindow
    }
    /// <summary>
    /// Text of the latest MainThread message for binding; setting it raises PropertyChanged for
    /// "Message".
    /// </summary>
    public String Message
    {
      get { return m_Message; }
      set
      {
        m_Message = value;
        this.PropertyChangedEvent(this, new PropertyChangedEventArgs("Message"));
      }
    }

    #endregion
    #region Eventhandlers usb events
    /// <summary>
    /// Outside maintenance mode, sends the enter command only after a Yes answer. Inside it, sends
    /// the exit command without asking unless a purge is running, in which case only a notice is
    /// shown. isMaint changes only when the maintenance event comes back, not on click.
    /// </summary>
    private void lstbxMoveToMaintPos_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (!isMaint)
      {
        DLGMessageBox dlg = new DLGMessageBox(MessageBoxButton.YesNo);
        MessageBoxResult result = dlg._ShowDialog((MainWindow)Owner, "Enter Maintenance Mode?");
        if (result == MessageBoxResult.Yes)
        {
          _buttonPush.pushPHMaint();
        }
      }
      else
      {
        if (isPurging)
        {
          DLGMessageBox dlg = new DLGMessageBox(MessageBoxButton.YesNo);
          // The result is ignored; the box serves only as a notice even though it offers Yes and
          // No.
          dlg._ShowDialog((MainWindow)Owner, "Maintenance Purge is still active!");
        }
        else
        {
          _buttonPush.pushPHMaintDone();
        }
      }
    }

    /// <summary>
    /// Same enter/exit toggle for the HMS position, with no purge check; its exit branch sends the
    /// same command as the maintenance exit path.
    /// </summary>
    private void lstbxMoveToHMSMaintPos_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (!isHMSMaint)
      {
        DLGMessageBox dlg = new DLGMessageBox(MessageBoxButton.YesNo);
        MessageBoxResult result = dlg._ShowDialog((MainWindow)Owner, "Enter Maintenance Mode?");
        if (result == MessageBoxResult.Yes)
        {
          _buttonPush.pushHMSMaint();
        }
      }
      else
      {
        _buttonPush.pushPHMaintDone();
      }
    }

    private void lstbxMoveToMaintPurge_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // The purge starts only on Yes; isPurging is updated later by the purge event, not here.
      DLGMessageBox dlg = new DLGMessageBox(MessageBoxButton.YesNo);
      MessageBoxResult result = dlg._ShowDialog((MainWindow)Owner, "Start Maint Purge?");
      if (result == MessageBoxResult.Yes)
      {
        _buttonPush.pushPHPurge();
      }
    }


    private void lbxItmTools_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Hiding rather than closing keeps the window and its subscriptions alive, so _Show can
      // display it again.
      this.Hide();

      PropertyShowDLGMainMaintenanceEvent(this, null);
    }
    #endregion
    #region External events

    private void _mainThread_MessageRecieved(object sender, StringEventArgs eventArgs)
    {
      // BeginInvoke queues this same handler with the same arguments on the UI thread and returns
      // at once; that queued call passes CheckAccess and does the work, and the return stops the
      // off-thread call from touching controls.
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new MessageRecievedDelegate(_mainThread_MessageRecieved),//eventhandler wordt gedelegate gestuurd
          new object[] { sender, eventArgs });

        return;
      }
      string args = eventArgs.Text;
      // Assigned through the property so bound views are notified.
      Message = args;
    }

    private void _mainThread_modelerStatusRecieved(object sender, IntEventArgs eventArgs)
    {
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new IntegerRecievedDelegate(_mainThread_modelerStatusRecieved),//eventhandler wordt gedelegate gestuurd
          new object[] { sender, eventArgs });

        return;
      }
      // The integer is cast straight to the enum, so a value with no matching member falls to the
      // else branch and disables both items.
      JalnoRiaEnums.MODELER_STATUS args = (JalnoRiaEnums.MODELER_STATUS)eventArgs.Value;
      // The position items are enabled only in idle or quiet state; every other status disables
      // them again.
      if (args == JalnoRiaEnums.MODELER_STATUS.MODELER_OFFLINE ||
          args == JalnoRiaEnums.MODELER_STATUS.MODELER_STANDBY)
      {
        this.lstboxMaintPos.IsEnabled = true;
        this.lstboxHMSMaintPos.IsEnabled = true;
      }
      else
      {
        this.lstboxMaintPos.IsEnabled = false;
        this.lstboxHMSMaintPos.IsEnabled = false;
      }
    }

    private void _mainThread_PHFillingRecieved(object sender, IntEventArgs eventArgs)
    {
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new IntegerRecievedDelegate(_mainThread_PHFillingRecieved),//eventhandler wordt gedelegate gestuurd
          new object[] { sender, eventArgs });

        return;
      }
      // Purge is enabled only in maintenance mode with no purge running and a filling value of
      // zero or less; e.g. isMaint true, isPurging false and value 3 disables it, while value 0
      // enables it.
      if (!isPurging && isMaint)
      {
        if (eventArgs.Value > 0)
        {
          this.lstboxMaintPurge.IsEnabled = false;
        }
        else
        {
          this.lstboxMaintPurge.IsEnabled = true;
        }
      }
      else
      {
        this.lstboxMaintPurge.IsEnabled = false;
      }
    }

    private void _mainThread_PHMaintRecieved(object sender, IntEventArgs eventArgs)
    {
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new IntegerRecievedDelegate(_mainThread_PHMaintRecieved),//eventhandler wordt gedelegate gestuurd
          new object[] { sender, eventArgs });

        return;
      }

      // Any positive value means active; zero or negative means inactive.
      isMaint = (eventArgs.Value) > 0;
      if (isMaint)
      {
        this.MaintPosStart.Visibility = Visibility.Hidden;
        this.MaintPosStop.Visibility = Visibility.Visible;
        this.MaintPosLabel.Content = "Exit Maintenance Mode";

        // Entering maintenance enables purge at once without waiting for a filling event; a later
        // filling event can disable it again.
        this.lstboxMaintPurge.IsEnabled = true;

      }
      else
      {
        this.MaintPosStart.Visibility = Visibility.Visible;
        this.MaintPosStop.Visibility = Visibility.Hidden;
        this.MaintPosLabel.Content = "Maintenance Position";

        this.lstboxMaintPurge.IsEnabled = false;
      }
    }

    private void _mainThread_HMSMaintRecieved(object sender, IntEventArgs eventArgs)
    {
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new IntegerRecievedDelegate(_mainThread_HMSMaintRecieved),//eventhandler wordt gedelegate gestuurd
          new object[] { sender, eventArgs });

        return;
      }

      // Same positive-means-active rule; only icons and label change here, because the status
      // handler sets the enabled state.
      isHMSMaint = (eventArgs.Value) > 0;
      if (isHMSMaint)
      {
        this.HMSMaintPosStart.Visibility = Visibility.Hidden;
        this.HMSMaintPosStop.Visibility = Visibility.Visible;
        this.HMSMaintPosLabel.Content = "Exit Maintenance Mode";
      }
      else
      {
        this.HMSMaintPosStart.Visibility = Visibility.Visible;
        this.HMSMaintPosStop.Visibility = Visibility.Hidden;
        this.HMSMaintPosLabel.Content = "HMS Maintenance Position";
      }
    }

    private void _mainThread_PHPurgingRecieved(object sender, IntEventArgs eventArgs)
    {
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new IntegerRecievedDelegate(_mainThread_PHPurgingRecieved),//eventhandler wordt gedelegate gestuurd
          new object[] { sender, eventArgs });

        return;
      }

      // Only stores the flag; the purge item's enabled state is recomputed on the next filling
      // event.
      isPurging = (eventArgs.Value) > 0;
    }

    private void _settingsThread_machinetypeRecieved(object sender, StringEventArgs eventArgs)
    {
      if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
      {
        Dispatcher.BeginInvoke(
          new MessageRecievedDelegate(_settingsThread_machinetypeRecieved),
          new object[] { sender, eventArgs });

        return;
      }
      string args = eventArgs.Text;
      // Brivivia 5000
      if (args.Contains("BriviVia 5000"))
      {
        lstboxHMSMaintPos.Visibility = Visibility.Hidden;
      }
      else
      {
        lstboxMaintPurge.Visibility = Visibility.Hidden;
        lstboxHMSMaintPos.Visibility = Visibility.Visible;
      }
    }
    #endregion
  }
}
