/*
 * Turns taps on the remote layout into commands for the default box. OnCreate resolves the three
 * commands, binds every button found in the Keys table to a key-press send, and binds the power
 * button to Power_Click. While the screen is resumed it listens for power state reports and asks
 * for one. The latest report is kept in _isOn, which Power_Click reads to choose between standby
 * and on.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Views.RemoteControl
{
    /// <summary>
    /// On-screen remote for the default box: each button sends its key code (channel up/down and
    /// digits change channel); power switches the box to standby or on, from the last power state
    /// the box reported.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Theme = "@style/Theme.Brirolin")]
    public class RemoteControlActivity : BaseActivity
    {
        /// <summary>
        /// Maps layout view ids to the key codes sent for them. Each id is looked up at creation,
        /// and an id absent from the current layout is left unbound.
        /// </summary>
        private static readonly Dictionary<int, KeyCodes> Keys = new Dictionary<int, KeyCodes>
        {
            { Resource.Id.dpad_btn_up, KeyCodes.Menu_Up },
            { Resource.Id.dpad_btn_down, KeyCodes.Menu_Down },
            { Resource.Id.dpad_btn_left, KeyCodes.Menu_Left },
            { Resource.Id.dpad_btn_right, KeyCodes.Menu_Right },
            { Resource.Id.dpad_btn_ok, KeyCodes.Menu_OK },
            { Resource.Id.dpad_btn_play, KeyCodes.Play },
            { Resource.Id.dpad_btn_rewind, KeyCodes.Rewind },
            { Resource.Id.dpad_btn_forward, KeyCodes.Fast_Forward },
            { Resource.Id.dpad_btn_skip_back, KeyCodes.Chapter_Skip_Back },
            { Resource.Id.dpad_btn_skip_forward, KeyCodes.Chapter_Skip_Forward },
            { Resource.Id.dpad_chan_up, KeyCodes.Channel_Up },
            { Resource.Id.dpad_chan_down, KeyCodes.Channel_Down },
            { Resource.Id.dpad_vol_up, KeyCodes.Volume_Up },
            { Resource.Id.dpad_vol_down, KeyCodes.Volume_Down },
            { Resource.Id.dpad_mute, KeyCodes.Volume_Mute },
            { Resource.Id.dpad_function_btn_back, KeyCodes.Back },
            { Resource.Id.dpad_function_btn_exit, KeyCodes.Exit },
            { Resource.Id.numpad_btn_0, KeyCodes.Num_Zero },
            { Resource.Id.numpad_btn_1, KeyCodes.Num_One },
            { Resource.Id.numpad_btn_2, KeyCodes.Num_Two },
            { Resource.Id.numpad_btn_3, KeyCodes.Num_Three },
            { Resource.Id.numpad_btn_4, KeyCodes.Num_Four },
            { Resource.Id.numpad_btn_5, KeyCodes.Num_Five },
            { Resource.Id.numpad_btn_6, KeyCodes.Num_Six },
            { Resource.Id.numpad_btn_7, KeyCodes.Num_Seven },
            { Resource.Id.numpad_btn_8, KeyCodes.Num_Eight },
            { Resource.Id.numpad_btn_9, KeyCodes.Num_Nine },
            { Resource.Id.numpad_function_btn_red, KeyCodes.Red },
            { Resource.Id.numpad_function_btn_green, KeyCodes.Green },
            { Resource.Id.numpad_function_btn_yellow, KeyCodes.Yellow },
            { Resource.Id.numpad_function_btn_blue, KeyCodes.Blue },
            { Resource.Id.numpad_function_btn_subtitles, KeyCodes.Subtitle },
            { Resource.Id.numpad_function_btn_audio_description, KeyCodes.Audio_Description },
        };

        private IRcSendKeyPressCommand _sendKey;
        private IRcSetPowerModeCommand _setPower;
        private IRcGetPowerStatusQuery _powerStatus;
        /// <summary>
        /// Null until the box reports a state, and again after a report of null; true means the box
        /// was last known to be on.
        /// </summary>
        private bool? _isOn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_remote_control);

            _sendKey = ServiceLocator.Container.Resolve<IRcSendKeyPressCommand>();
            _setPower = ServiceLocator.Container.Resolve<IRcSetPowerModeCommand>();
            _powerStatus = ServiceLocator.Container.Resolve<IRcGetPowerStatusQuery>();

            foreach (var key in Keys)
            {
                var button = FindViewById<View>(key.Key);
                if (button != null)
                {
                    // The code is copied into a local for each entry so each lambda sends its own
                    // button's value, cast to the int the command takes.
                    var code = (int) key.Value;
                    button.Click += async (sender, e) => await _sendKey.ExecuteAsync(code);
                }
            }
            FindViewById<View>(Resource.Id.dpad_function_btn_power).Click += Power_Click;
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // Subscribed before the query runs so a reply raised during ExecuteAsync reaches the
            // handler. It is unsubscribed in OnPause so no reports land while the screen is in the
            // background.
            _powerStatus.OnPowerStateInfoReceived += PowerStatus_Received;
            await _powerStatus.ExecuteAsync();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _powerStatus.OnPowerStateInfoReceived -= PowerStatus_Received;
        }

        private void PowerStatus_Received(object sender, bool? isOn)
        {
            _isOn = isOn;
        }

        /// <summary>
        /// With an unknown state the box is told to turn on.
        /// </summary>
        private async void Power_Click(object sender, EventArgs e)
        {
            // For example, a last report of false or null sends true (turn on), and a report of
            // true sends false (standby).
            var turnOn = _isOn != true;
            await _setPower.ExecuteAsync(turnOn);
            // The new state is recorded locally without waiting for a report, so a second tap
            // sends the opposite command.
            _isOn = turnOn;
        }
    }
}
