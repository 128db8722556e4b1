/*
 * Builds and updates the buttons of a device-control tab. The constructor merges the control
 * library's button and container resource dictionaries into the view, creates an auto refresher
 * for the tab Uri, and subscribes to DeviceFunction.PropertyChanged. FillContent then adds a group
 * box of command buttons and a group box of digital-output buttons, recording every button by its
 * Uri in _cmdControls. Later change events for Uris under the tab go through ThreadTransform and
 * are applied to the recorded button. Active starts or stops the refresher, and FireEvent removes
 * the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ControlLibrary;
using System.Reflection;




using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DeviceControl
{
    class DeviceOperateViewModel
    {
        #region 变量

        private readonly DeviceOperateView _controlView;
        private readonly FunctionGroupAutoRefresher _autoRefresher = null;

        private readonly Dictionary<Uri, Control> _cmdControls = null;//key:uri变量值：控件button或者border


        #endregion


        #region 属性及其索引器
        /// <summary>
        /// Root Uri of the tab. Change events are handled only for ConfigUris it is a base of, and
        /// every command object created for a button receives it.
        /// </summary>
        public Uri TabUri { get; private set; }

        #endregion 属性及其索引器

        public DeviceOperateViewModel(DeviceOperateView view, Uri tabUri)
        {
            //加载控件库程序集
            Assembly.Load("GARDERA.DRALAVIA.ControlLibrary");


            _controlView = view;

            TabUri = tabUri;

            _cmdControls = new Dictionary<Uri, Control>();



            // The control library assembly is loaded explicitly just above, before these component
            // URIs name it. The Fill methods later look up styles by key
            // (GroupBoxStyleSplitterline, ButtonStyle1, ButtonStyle2) in the view's resources,
            // which include these dictionaries. A missing key gives a null Style through the as
            // cast.
            var uriWindow = new ResourceDictionary
            {
                Source = new System.Uri("GARDERA.DRALAVIA.ControlLibrary;component/Src/Helper/Recources/ButtonResources.xaml", UriKind.RelativeOrAbsolute)
            };
            _controlView.Resources.MergedDictionaries.Add(uriWindow);

            var uriContianer = new ResourceDictionary
            {
                Source = new System.Uri("GARDERA.DRALAVIA.ControlLibrary;component/Src/Helper/Recources/ContainerResources.xaml", UriKind.RelativeOrAbsolute)
            };
            _controlView.Resources.MergedDictionaries.Add(uriContianer);

            // Built once per view model; Active only starts and stops it.
            _autoRefresher = OnlineConfigService.BuildAutoRefresher(tabUri);

            // The subscription stays in place until FireEvent is called, so each view model keeps
            // receiving change events until then.
            HireEvent();
        }

        /// <summary>
        /// Command buttons are added to LayoutRoot before output buttons, and an empty list adds no
        /// group box. A second call adds new boxes and throws as soon as a Uri is already recorded
        /// in _cmdControls.
        /// </summary>
        public void FillContent(DeviceControlGroup dataGroup)
        {
            this.FillDeviceOperateCommand(dataGroup.DeviceControlCommandData);
            this.FillRemoteControlCommand(dataGroup.DigitalOutputData);
        }

        /// <summary>
        /// Removes the handler added by HireEvent. Without this call, change events keep reaching
        /// this view model.
        /// </summary>
        public void FireEvent()
        {
            DeviceFunction.PropertyChanged -= OnPropertyChanged;
        }

        /// <summary>
        /// 活动的标签页
        /// </summary>
        /// <param name="isActive"></param>
        public void Active(bool isActive)
        {
            if (isActive)
            {
                // The refresher runs only while the tab is active and is stopped on deactivation.
                _autoRefresher.Start(500);
            }
            else
            {
                _autoRefresher.Stop();
            }
        }

        private void FillDeviceOperateCommand(List<DeviceControlCommand> commands)
        {
            // An empty list adds nothing to the view. A null list throws when Count is read.
            if (commands.Count > 0)
            {
                var panel = new WrapPanel();
                var gb = new GroupBox { Style = (_controlView.Resources["GroupBoxStyleSplitterline"] as Style), Content = panel };

                foreach (var cmd in commands)
                {
                    Button btn = new Button();
                    btn.Content = cmd.CommandName;
                    btn.Tag = cmd.Uri;
                    // Each button gets its own command bound to the tab Uri, with the command Uri
                    // as its parameter.
                    btn.Command = new DeviceOperateCommand(TabUri);
                    btn.CommandParameter = cmd.Uri;
                    btn.Margin = new Thickness(0, 10, 10, 0);
                    btn.Style = _controlView.Resources["ButtonStyle1"] as Style;
                    btn.Width = 240;
                    btn.Height = 36;
                    btn.Background = null;

                    // At creation, Hidden and Disable both collapse the button, and any other
                    // state shows it enabled. Later State changes are applied in
                    // CmdPropertyChanged.
                    switch (cmd.State)
                    {
                        case ConfigableState.Hidden:
                            btn.Visibility = Visibility.Collapsed;
                            break;
                        case ConfigableState.Disable:
                            btn.Visibility = Visibility.Collapsed;
                            break;
                        default:
                            btn.Visibility = Visibility.Visible;
                            btn.IsEnabled = true;
                            break;
                    }

                    panel.Children.Add(btn);

                    // Keyed by command Uri so that change events can find the button. A duplicate
                    // Uri throws ArgumentException, and by then the button is already in the
                    // panel.
                    _cmdControls.Add(cmd.Uri, btn);
                }

                _controlView.LayoutRoot.Children.Add(gb);
            }
        }

        private void FillRemoteControlCommand(List<DigitalOutput> commands)
        {
            if (commands.Count > 0)
            {
                var panel = new WrapPanel();
                var gb = new GroupBox { Style = (_controlView.Resources["GroupBoxStyleSplitterline"] as Style), Content = panel };

                foreach (var cmd in commands)
                {
                    string _Info = cmd.DoName;
                   

                    OutputButton btn = new OutputButton();
                    btn.Content = _Info;
                    // The initial check state comes only from the normally-open flag. For example,
                    // IsNormallyOpen false gives IsChecked true. IsActive is not read here.
                    btn.IsChecked = !cmd.IsNormallyOpen;
                    btn.Command = new RemoteControlCommand(TabUri);
                    btn.CommandParameter = cmd.Uri;
                    btn.Tag = cmd.Uri;
                    btn.Margin = new Thickness(0, 10, 10, 0);
                    btn.Width = 128;
                    btn.Height = 90;
                    btn.Style = _controlView.Resources["ButtonStyle2"] as Style;
                    btn.Background = null;

                    switch (cmd.State)
                    {
                        case ConfigableState.Hidden:
                            btn.Visibility = Visibility.Collapsed;
                            break;
                        case ConfigableState.Disable:
                            btn.Visibility = Visibility.Collapsed;
                            break;
                        default:
                            btn.Visibility = Visibility.Visible;
                            btn.IsEnabled = true;
                            break;
                    }

                    panel.Children.Add(btn);

                    // Output buttons share the dictionary with the command buttons, so an output
                    // whose Uri equals a command Uri throws on Add.
                    _cmdControls.Add(cmd.Uri, btn);
                }

                _controlView.LayoutRoot.Children.Add(gb);
            }
        }

        /// <summary>
        /// 设置事件监控
        /// </summary>
        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // The first IsBaseOf check filters events on the raising thread. The check is repeated
            // inside the delegate given to ThreadTransform.BeginInvoke for the view.
            if (TabUri.IsBaseOf(arg.ConfigUri))
            {
                ThreadTransform.BeginInvoke(_controlView, () =>
                {
                    if (TabUri.IsBaseOf(arg.ConfigUri))
                    {
                        // The sender's type picks the handler: a DeviceControlCommand goes to
                        // CmdPropertyChanged, a DigitalOutput goes to RemotePropertyChanged, and
                        // any other sender is ignored.
                        var cmd = sender as DeviceControlCommand;

                        if (cmd != null)
                        {
                            CmdPropertyChanged(cmd, arg.PropertyName);
                        }
                        var remoteCmd = sender as DigitalOutput;
                        if (remoteCmd != null)
                        {
                            RemotePropertyChanged(remoteCmd, arg.PropertyName);

                        }
                    }
                }, true);
            }
        }

        /// <summary>
        /// 设备操作改变
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="property"></param>
        private void CmdPropertyChanged(DeviceControlCommand cmd, string property)
        {
            // The group is fetched only as a guard: if the tab's data is no longer a
            // DeviceControlGroup, the change is dropped.
            var group = OnlineConfigService.GetFunctionGroupData(TabUri) as DeviceControlGroup;

            if (group != null)
            {
                Button btn = null;
                if (_cmdControls.ContainsKey(cmd.Uri))
                {
                    btn = _cmdControls[cmd.Uri] as Button;
                }

                if (btn != null)
                {
                    // Only CommandName and State are applied. A later State of Disable keeps the
                    // button visible but disabled, and a state outside the three listed leaves the
                    // button as it is.
                    if (property == "CommandName")
                    {
                        btn.Content = cmd.CommandName;
                    }
                    else if (property == "State")
                    {
                        if (cmd.State == ConfigableState.Hidden)
                        {
                            btn.Visibility = Visibility.Collapsed;
                        }
                        else if (cmd.State == ConfigableState.Disable)
                        {
                            btn.Visibility = Visibility.Visible;
                            btn.IsEnabled = false;
                        }
                        else if (cmd.State == ConfigableState.Enable)
                        {
                            btn.Visibility = Visibility.Visible;
                            btn.IsEnabled = true;
                        }
                    }
                }
            }
        }


        private void RemotePropertyChanged(DigitalOutput cmd, string property)
        {
            var group = OnlineConfigService.GetFunctionGroupData(TabUri) as DeviceControlGroup;

            if (group != null)
            {
                OutputButton btn = null;
                if (_cmdControls.ContainsKey(cmd.Uri))
                {
                    btn = _cmdControls[cmd.Uri] as OutputButton;
                }

                if (btn != null)
                {
                    // DoName and IsNormallyOpen changes leave the button unchanged.
                    if (property == "DoName")
                    {
                    }
                    else
                    {
                        if (property == "IsNormallyOpen")
                        {
                            return;
                        }
                        if (property == "State")
                        {
                            // Hidden and Disable both collapse the output button; Enable shows it
                            // and enables it.
                            if (cmd.State == ConfigableState.Hidden)
                            {
                                btn.Visibility = Visibility.Collapsed;

                            }
                            else if (cmd.State == ConfigableState.Disable)
                            {
                                btn.Visibility = Visibility.Collapsed;
                            }
                            else if (cmd.State == ConfigableState.Enable)
                            {
                                btn.Visibility = Visibility.Visible;
                                btn.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // IsChecked follows IsActive for normally-open outputs and follows its
                            // inverse otherwise. For example, a normally-closed output shows
                            // unchecked when IsActive is true and checked when it is false, which
                            // matches the initial value set in FillRemoteControlCommand.
                            if (property == "IsActive")
                            {
                                if (cmd.IsNormallyOpen)
                                {

                                    btn.IsChecked = cmd.IsActive;

                                }
                                else
                                {
                                    btn.IsChecked = !cmd.IsActive;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
