namespace SharkGUI
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using JalnoRia;
    
    /// <summary>
    /// Background worker thread for the settings screens (network/printer settings).
    /// </summary>
    internal class SettingsThread : WorkerThread
    {
        /// <summary> Sleep timeout for thread between iterations (milliseconds).</summary>
        private const int _threadTimeout = 5000;

        /// <summary>Instance of singleton SettingsThread.</summary>
        private static SettingsThread _instance;
        //events that are raised when status information is updated
        public event IntegerRecievedDelegate dhcpRecieved;
        public event MessageRecievedDelegate ipRecieved;
        public event MessageRecievedDelegate hostnameRecieved;
        public event MessageRecievedDelegate subnetRecieved;
        public event MessageRecievedDelegate gatewayRecieved;
        public event MessageRecievedDelegate dns1Recieved;
        public event MessageRecievedDelegate dns2Recieved;
        public event MessageRecievedDelegate macRecieved;
        public event MessageRecievedDelegate macRawRecieved;
        public event MessageRecievedDelegate fullversiontypeRecieved;
        public event MessageRecievedDelegate versionRecieved;
        public event MessageRecievedDelegate machinetypeRecieved;
        public event MessageRecievedDelegate statisticsRecieved;
        public event MessageRecievedDelegate buildstyleRecieved;
        public event IntegerRecievedDelegate emailEnableRecieved;
        public event IntegerRecievedDelegate emailOptionsRecieved;
        public event MessageRecievedDelegate smtpServerRecieved;
        public event IntegerRecievedDelegate smtpPortRecieved;
        public event MessageRecievedDelegate adminEmailRecieved;
        public event MessageRecievedDelegate adminUserRecieved;
        public event MessageRecievedDelegate adminPasswordRecieved;
        public event IntegerRecievedDelegate smtpTLSRecieved;
        public event IntegerRecievedDelegate upgradePlusRecieved;
        public event IntegerRecievedDelegate upgradeMaxRecieved;
        public event IntegerRecievedDelegate upgradeProRecieved;
        public event IntegerRecievedDelegate machineConfigurationRecieved;   
         
        private bool _updateRun = true;
        private Preferences preferences;
        private Common _common;
        private bool doOnce;
      
        /// <summary>Initializes a new instance of the SettingsThread class (private for singleton pattern).</summary>
        private SettingsThread()
        {
          preferences = Preferences.Instance;
          _common = Common.Instance;
        }
        /// <summary>
        /// gets singleton instance of SettingsThread
        /// </summary>
        public static SettingsThread Instance 
        { 
            get 
            {
                if( _instance == null )
                { 
                    _instance = new SettingsThread(); 
                }
                return _instance; 
            } 
        }

      /// <summary>Starts the worker thread for the settings screens.</summary>
      public void Start()
      {
        if ( !isRunning )
        {
        
            try 
            {
                Run(new Action(this.Worker));
            } 
            catch ( Exception e ) 
            {
                Debug.WriteLine("Thread exception: '" + e.Message + "'");
            }
        }
      }

      /// <summary>Makes the next iteration of the background worker run in full (WakeUp does not break its sleep).</summary>
      public void Trigger()
      {
          // Set before the wake-up, so a woken worker runs the pass, and the one-time block with it.
          this._updateRun = true;
          this.doOnce = true;

          if (isRunning)
          {
              this.WakeUp();
          }
      }

      /// <summary>Pauses status updates (e.g., during build).</summary>
      public void Pause()
      {
        this._updateRun = false;
      }

      /// <summary>Resumes status updates after pause.</summary>
      public void Resume()
      {
        this._updateRun = true;
        this.doOnce = true;
      }

      /// <summary>
      /// Sets build style on printer (BUILD_MODE).
      /// </summary>
      /// <param name="style">new build style</param>
      public void setBuildMode( JalnoRiaEnums.BUILD_STYLE style)
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try 
            {
                comm.Connect(false);
                comm.SetBuildStyle(style);
          }
            catch(Exception ex) 
            {
                Debug.WriteLine("Modeler Connection failed(setBuildMode): '" + ex.Message + "'");
            }
          finally {
            comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets location to be used as material source for build
      /// </summary>
      /// <param name="loc">material bay</param>
      public void setMaterialSelect( int loc )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_MATERIAL_SELECT, loc );
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setMaterialSelect): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets bay operation mode for bay configuration
      /// </summary>
      /// <param name="set">0=disable, 1=element, 2=shell, 3=all</param>
      public void setMaterialConfiguration( int set )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_MATERIAL_CONFIGURATION, set );
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setMaterialConfiguration): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// send network params to printer
      /// </summary>
      /// <param name="ip">ip address</param>
      /// <param name="subnet">subnet</param>
      /// <param name="gateway">gateway</param>
      public void setNetworkParams( string ip, string subnet, string gateway )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              string set = ip + " " + subnet + " " + gateway;
              comm.SetNetworkParams(set);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets dns params on printer
      /// </summary>
      /// <param name="dns1">one of the dns params</param>
      /// <param name="dns2">two of the dns params</param>
      public void setDNSParams( string dns1, string dns2 )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              string set = dns1 + " " + dns2;
              comm.SetDNSParams(set);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the host name of printer for DHCP
      /// </summary>
      /// <param name="name">hostname</param>
      public void setHostName( string name )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetHostName(name);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets dhcp enabled or disabled on printer. presently must 
      /// restart printer for this to take effect
      /// </summary>
      /// <param name="set">TRUE if should be enabled, else FALSE</param>
      public void setDHCP( bool set )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              int loc = 0;
              if( set == true ){loc = 1;}
              comm.SetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_DHCP_ENABLED, loc);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the smtp server used for email comments
      /// </summary>
      /// <param name="value">smtp server</param>
      public void setSMTPServer(string value)
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_SMTP_SERVER_NAME, value);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the email address to use in From field on email sent by printer
      /// </summary>
      /// <param name="value">email address</param>
      public void setAdminEmail( string value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_ADMIN_EMAIL_ADDRESS, value);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the username to use when smtp server requires authentication
      /// </summary>
      /// <param name="value">user name</param>
      public void setAdminUserName( string value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_LOGIN_USER_NAME, value);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the password to use when smtp server requires authentication
      /// </summary>
      /// <param name="value">password</param>
      public void setAdminUserPassword( string value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_LOGIN_USER_PASSWORD, value);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the smtp port to use for mail send on printer
      /// </summary>
      /// <param name="value">smtp port</param>
      public void setSMTPPort(int value)
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_INT_PARAMETER.EMAIL_SMTP_SERVER_PORT, value);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets TLS enabled or disabled
      /// </summary>
      /// <param name="set">TRUE to enable else FALSE</param>
      public void setTLS( bool set )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              int loc = 0;
              if( set == true ){loc = 1;}
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_INT_PARAMETER.EMAIL_USE_TLS, loc);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets enable email comments
      /// </summary>
      /// <param name="set">TRUE for enabled else FALSE</param>
      public void setEmailEnable( bool set )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              int loc = 0;
              if( set == true ){loc = 1;}
              comm.SetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_EMAIL_ENABLED, loc);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the options for email
      /// </summary>
      /// <param name="value">bit mask: 1=print start|2=complete|4=abort|8=low cartridge</param>
      public void setEmailOptions( int value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerParameter(JalnoRiaEnums.SECURE_INT_PARAMETER.EMAIL_OPTIONS, value);
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setNetworkParams): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
      }

      /// <summary>
      /// sets the plus upgrade code
      /// </summary>
      /// <param name="value">upgrade code</param>
      /// <returns>TRUE if successfull else FALSE</returns>
      public bool setPlusUpgradeCode( string value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          bool set = false;
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerUgradeCode( JalnoRiaEnums.UPGRADE_FEATURES.PLUS_UPGRADE, value );
            set = true;
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setPlusUpgradeCode): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
          return set;
      }

      /// <summary>
      /// sets the max upgrade code
      /// </summary>
      /// <param name="value">upgrade code</param>
      /// <returns>TRUE if successfull else FALSE</returns>
      public bool setMaxUpgradeCode( string value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          bool set = false;
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerUgradeCode( JalnoRiaEnums.UPGRADE_FEATURES.MAX_UPGRADE, value );
            set = true;
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setMaxUpgradeCode): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
          return set;
      }

      /// <summary>
      /// sets the pro upgrade code
      /// </summary>
      /// <param name="value">upgrade code</param>
      /// <returns>TRUE if successfull else FALSE</returns>
      public bool setProUpgradeCode( string value )
      {
          BriviVia30003500Communication comm = new BriviVia30003500Communication(preferences.PrinterConnection);
          bool set = false;
          Lock();
          try
          {
              comm.Connect(false);
              comm.SetModelerUgradeCode( JalnoRiaEnums.UPGRADE_FEATURES.PRO_UPGRADE, value );
            set = true;
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setProUpgradeCode): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
          return set;
      }

      /// <summary>
      /// tests api to printer and version compatibility
      /// </summary>
      /// <param name="host">printer address or hostname</param>
      /// <returns>status text</returns>
      public string testConnection(string host)
      {
          string rs = "";
          string ret = "";
          BriviVia30003500Communication comm = new BriviVia30003500Communication(host);
          Lock();
          try
          {
              comm.Connect(false);
              rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_COMPUTER_NAME);
              ret = "Connected to " + Trim(rs);
              rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_NETWORK_IP_ADDRESS);
              ret += " @" + convertIP(rs);
              doOnce = true;
          }
          catch (Exception ex)
          {
              Debug.WriteLine("Modeler Connection failed(setBuildMode): '" + ex.Message + "'");
          }
          finally {
              comm.Close(false);
          }
          UnLock();
          return ret;
      }

      /// <summary>For TJ2, gets printer status and sends back all information.</summary>
        private void Worker()
        {
            int loc = 0;
            string rs = "";
            this.doOnce = true;

            this.Wait(4000);
            while (true)
            {
                if (this._updateRun)
                {
                    this.Lock();
                    BriviVia30003500Communication comm = new BriviVia30003500Communication(this.preferences.PrinterConnection);
                    try
                    {
                        comm.Connect(false);
                        if (doOnce)
                        {
                            rs = this.Trim(comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_VERSION_NO));//get printer architecture
                            if (this.fullversiontypeRecieved != null)
                            {
                                fullversiontypeRecieved(this, new StringEventArgs(rs.Substring(0, rs.LastIndexOf(' ')) + " -" + rs.Substring(rs.LastIndexOf(' '))));
                            }
                            if (this.versionRecieved != null)
                            {
                                versionRecieved(this, new StringEventArgs(rs.Substring(rs.LastIndexOf(' '))));
                            }
                            if (this.machinetypeRecieved != null)
                            {
                                machinetypeRecieved(this, new StringEventArgs(rs.Substring(0, rs.LastIndexOf(' '))));
                            }
                            rs = this.Trim(comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_AVAILABLE_STYLES));
                            if( this.buildstyleRecieved != null)
                            {
                                this.buildstyleRecieved(this, new StringEventArgs(rs));
                            }
                            rs = this.Trim(comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_NETWORK_MAC_ADDRESS)); //mac address
                            StringBuilder sb = new StringBuilder(rs);
                            for (int i = (sb.Length - 2); i >= 2; i -= 2)
                            {
                                sb.Insert(i, ':');
                            }
                            string formattedMac = sb.ToString();
                            if (this.macRecieved != null)
                            {
                                this.macRecieved(this, new StringEventArgs(formattedMac)); //hex style
                            }
                            if (this.macRawRecieved != null)
                            {
                                this.macRawRecieved(this, new StringEventArgs(rs)); //raw
                            }
                            rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_STRING_COMPUTER_NAME);
                            if (rs.Length > 1)
                            {
                                if (this.preferences.PrinterConnection.Equals("127.0.0.1") || preferences.PrinterConnection.Equals("localhost"))
                                { this._common.isLocal = true; }
                            }
                            if (this.hostnameRecieved != null)
                            {
                                this.hostnameRecieved(this, new StringEventArgs(this.Trim(rs)));
                            }
                            loc = comm.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_DHCP_ENABLED);
                            if (this.dhcpRecieved != null)
                            {
                                this.dhcpRecieved(this, new IntEventArgs(loc));
                            }
                            rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_NETWORK_IP_ADDRESS); // ip address
                            if (this.ipRecieved != null)
                            {
                                this.ipRecieved(this, new StringEventArgs(this.convertIP(rs)));
                            }
                            rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_NETWORK_SUBNET_MASK); //subnet
                            if (this.subnetRecieved != null)
                            {
                                this.subnetRecieved(this, new StringEventArgs(this.convertIP(rs)));
                            }
                            rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_NETWORK_GATEWAY_ADDRESS); //gateway
                            if (this.gatewayRecieved != null)
                            {
                                this.gatewayRecieved(this, new StringEventArgs(this.convertIP(rs)));
                            }
                            rs = comm.GetModelerParameter(JalnoRiaEnums.STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS.CSP_NETWORK_DNS_ADDRESS);//space-separated dns servers
                            string[] arr = rs.Split(' ');
                            for (int i = 0; i < arr.Length; i++)
                            {
                                if (i == 0 && this.dns1Recieved != null) { this.dns1Recieved(this, new StringEventArgs(this.convertIP(arr[i]))); }
                                else if (i == 1 && this.dns2Recieved != null) { this.dns2Recieved(this, new StringEventArgs(this.convertIP(arr[i]))); }
                            }
                            doOnce = false;
                        }
                        rs = this.Trim(comm.GetModelerStatistics());//statistics 
                        if (this.statisticsRecieved != null)
                        {
                            this.statisticsRecieved(this, new StringEventArgs(this.Trim(rs)));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_EMAIL_ENABLED);
                        if (this.emailEnableRecieved != null)
                        {
                            this.emailEnableRecieved(this, new IntEventArgs(loc));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.SECURE_INT_PARAMETER.EMAIL_OPTIONS);
                        if (this.emailOptionsRecieved != null)
                        {
                            this.emailOptionsRecieved(this, new IntEventArgs(loc));
                        }
                        rs = comm.GetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_SMTP_SERVER_NAME); //mail server
                        if (this.smtpServerRecieved != null)
                        {
                            this.smtpServerRecieved(this, new StringEventArgs(this.Trim(rs)));
                        }
                        rs = comm.GetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_ADMIN_EMAIL_ADDRESS);// user email
                        if (this.adminEmailRecieved != null)
                        {
                            this.adminEmailRecieved(this, new StringEventArgs(this.Trim(rs)));
                        }
                        rs = comm.GetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_LOGIN_USER_NAME);//smtp username
                        if (this.adminUserRecieved != null)
                        {
                            this.adminUserRecieved(this, new StringEventArgs(this.Trim(rs)));
                        }
                        rs = comm.GetModelerParameter(JalnoRiaEnums.SECURE_STRING_PARAMETER.EMAIL_LOGIN_USER_PASSWORD);//smtp password
                        if (this.adminPasswordRecieved != null)
                        {
                            this.adminPasswordRecieved(this, new StringEventArgs(this.Trim(rs)));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.SECURE_INT_PARAMETER.EMAIL_SMTP_SERVER_PORT);//smtp port
                        if (this.smtpPortRecieved != null)
                        {
                            this.smtpPortRecieved(this, new IntEventArgs(loc));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.SECURE_INT_PARAMETER.EMAIL_USE_TLS);//smtp secure (tls)
                        if (this.smtpTLSRecieved != null)
                        {
                            this.smtpTLSRecieved(this, new IntEventArgs(loc));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_PLUS_ENABLED); //plus level code
                        if (this.upgradePlusRecieved != null)
                        {
                            this.upgradePlusRecieved(this, new IntEventArgs(loc));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_MAX_ENABLED); //max level code
                        if (this.upgradeMaxRecieved != null)
                        {
                            this.upgradeMaxRecieved(this, new IntEventArgs(loc));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.MOD_INTERFACE.MI_PRO_ENABLED); //pro level code
                        if (this.upgradeProRecieved != null)
                        {
                            this.upgradeProRecieved(this, new IntEventArgs(loc));
                        }
                        loc = comm.GetModelerParameter(JalnoRiaEnums.COMMUNICATION_INTS.CI_MATERIAL_CONFIGURATION); //machine configuration
                        if (this.machineConfigurationRecieved != null)
                        {
                            this.machineConfigurationRecieved(this, new IntEventArgs(loc));
                        }
                    }
                    catch (Exception ex)
                    {
                        doOnce = true;
                        Debug.WriteLine("Modeler Connection failed(ST): '" + ex.Message + "'");
                        this._updateRun = false;
                    }
                    finally
                    {
                        comm.Close(false);
                    }
                    this.UnLock();
                }
                this.Wait(_threadTimeout);
            }
        }

      /// <summary>
      /// Trim function to remove trailing return, newline and null characters
      /// </summary>
      /// <param name="raw">input string</param>
      /// <returns>trimmed string</returns>
      private string Trim(string raw )
      {
          return raw.TrimEnd( '\r', '\n', '\0' );
          
      }

      private string convertIP( string raw )
      {
          string ret = "0";
          if( raw.Length > 1 ) //trim off excess stuff
          {
              string[] list = raw.Split('.');
              ret = Convert.ToInt32(list[0]) + "." + Convert.ToInt32(list[1]) + "." + Convert.ToInt32(list[2]) + "." + Convert.ToInt32(list[3]);
          }
          return ret;
      }
    }
}
