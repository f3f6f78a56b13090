/*
 * Clicks, presses and typing go to the control pages' UI objects by path. The tests then read the
 * command packets the app sends to the drone socket, or the texts and colours the pages show.
 * Rig.Frames runs one frame after each command, so work a script does in Update after the input is
 * done before the asserts. Pages refreshed on a timer are polled with Rig.Until for up to 6
 * seconds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PageTests
{
	const string SPIN = "LE_Text_SpinEdit_Button_GotoPanel/InputField";

	[Fact]
	public void TakeoffAndLandButtonsSendTheirCommands()
	{
		using (Rig lRig = new Rig())
		{
			string[] lButtons = { "Takeoff", "LandHere", "LandHome", "LandTakeoffPos" };
			for (int i = 0; i < lButtons.Length; i++)
			{
				// Takeoff sends code 1110 and the three landing buttons send code 1120. Each
				// carries the button's place in this list as its first int: 0 for takeoff, then 1
				// to 3.
				Rig.Frames("click LE_Text_Button_" + lButtons[i] + "/Button");
				Assert.Equal(new[] { i == 0 ? 1110 : 1120, i }, lRig.SentIndex());
				Assert.Equal("Command sent", Rig.Text("Text_Status").text);
			}
		}
	}

	[Fact]
	public void HeldButtonsRepeatTheirMoveAndReleaseStops()
	{
		using (Rig lRig = new Rig())
		{
			// Pressing a move button sends eight doubles at once. Button0L puts π/18, that is 10
			// degrees in radians, in the sixth.
			Rig.Frames("down Button0L");
			Assert.Equal(new[] { 0, 0, 0, 0, 0, 0.17453292519943295, 0, 0 }, Rig.Doubles(lRig.Sent()));
			// No repeat comes within 0.3 s of the press, but one has come by 0.6 s. Release then
			// sends all zeros to stop the move.
			Rig.Frames("wait 0.3");
			lRig.NothingSent();
			Rig.Frames("wait 0.3");
			Assert.Equal(0.17453292519943295, Rig.Doubles(lRig.Sent())[5]);
			Rig.Frames("up Button0L");
			Assert.Equal(new double[8], Rig.Doubles(lRig.Sent()));

			// A press and release in consecutive frames still send the move, with 1 in the second
			// double, and then the zero stop, in that order.
			Rig.Frames("down Button1U", "up Button1U");
			Assert.Equal(new double[] { 0, 1, 0, 0, 0, 0, 0, 0 }, Rig.Doubles(lRig.Sent()));
			Assert.Equal(new double[8], Rig.Doubles(lRig.Sent()));

			// The centre button sends its own code, 1210, with every double zero.
			Rig.Frames("click Button0C");
			byte[] lSent = lRig.Sent();
			Assert.Equal(1210, Rig.Code(lSent));
			Assert.Equal(new double[8], Rig.Doubles(lSent));
		}
	}

	[Fact]
	public void PresetDropdownListsPresetsAndGotoSendsItsPosition()
	{
		using (Rig lRig = new Rig())
		{
			// The preset list and the count text are already filled once the Rig is built.
			Dropdown lDropdown = Rig.Find<Dropdown>("LE_Text_Dropdown_Button_GotoPreset/Dropdown");
			Assert.Equal(new[] { "Tower", "Gate" }, lDropdown.options.Select(o => o.text));
			Assert.Equal("2", Rig.Text("LE_Text_Text_NumPresets/Text1").text);

			// Index 1 picks Gate, the second preset. Goto then sends code 1220 with the preset's
			// values in the first three doubles.
			Rig.Frames("select LE_Text_Dropdown_Button_GotoPreset/Dropdown 1", "click LE_Text_Dropdown_Button_GotoPreset/Button");
			byte[] lSent = lRig.Sent();
			Assert.Equal(1220, Rig.Code(lSent));
			Assert.Equal(new double[] { -8, 2, 12, 0, 0, 0, 0, 0 }, Rig.Doubles(lSent));
		}
	}

	static bool Interactable(string aPath) { return Rig.Find<Button>(aPath).interactable; }

	[Fact]
	public void MapFrameIndexStaysInRangeAndIsSent()
	{
		using (Rig lRig = new Rig())
		{
			// The frame index field starts at 0 with the decrement and Prev buttons disabled.
			InputField lField = Rig.Find<InputField>(SPIN);
			Assert.Equal("0", lField.text);
			Assert.False(Interactable(SPIN + "/Button_minus"));
			Assert.False(Interactable("LE_Text_Button_GotoPanel_Prev/Button"));

			// typed past the buttons' state: plus stops at the last frame
			Rig.Frames("type " + SPIN + " 2", "click " + SPIN + "/Button_plus");
			Assert.Equal("2", lField.text);
			Assert.False(Interactable(SPIN + "/Button_plus"));
			Assert.False(Interactable("LE_Text_Button_GotoPanel_Next/Button"));
			Assert.True(Interactable(SPIN + "/Button_minus"));

			// Prev and Next each send code 1510 with the new index. Prev also moves the field from
			// 2 to 1.
			Rig.Frames("click LE_Text_Button_GotoPanel_Prev/Button");
			Assert.Equal(new[] { 1510, 1 }, lRig.SentIndex());
			Assert.Equal("1", lField.text);
			Rig.Frames("click LE_Text_Button_GotoPanel_Next/Button");
			Assert.Equal(new[] { 1510, 2 }, lRig.SentIndex());
			// Typing 0 and pressing the decrement keeps the field at 0.
			Rig.Frames("type " + SPIN + " 0", "click " + SPIN + "/Button_minus");
			Assert.Equal("0", lField.text);
			Rig.Frames("click LE_Text_SpinEdit_Button_GotoPanel/Button");
			Assert.Equal(new[] { 1510, 0 }, lRig.SentIndex());

			Rig.Frames("click LE_Text_Button_MapCreate/Button");
			Assert.Equal(1410, Rig.Code(lRig.Sent()));

			// Command trims the line, so this types an empty text. Goto then sends nothing, and
			// the increment button turns the empty field into 0.
			Rig.Frames("type " + SPIN + " ", "click LE_Text_SpinEdit_Button_GotoPanel/Button");
			lRig.NothingSent();
			Rig.Frames("click " + SPIN + "/Button_plus");
			Assert.Equal("0", lField.text);
		}
	}

	[Fact]
	public void StatusPageShowsEnvironmentAfterItsRefresh()
	{
		using (Rig lRig = new Rig())
		{
			Text lBattery = Rig.Text("LE_Text_Text_battery/Text1");
			Text lTemperature = Rig.Text("LE_Text_Text_temperature/Text1");
			// The first refresh shows No data in red before any packet has arrived.
			Assert.True(Rig.Until(() => lBattery.text == "No data", 6));
			Assert.Equal(Color.red, lBattery.color);
			Assert.Equal("No data", lTemperature.text);

			lRig.Receive(Rig.Packet(DeviceDrone.PC_STREAM_ENV, 21.5, 0.42));
			// A battery value of 0.42 shows as 42.0% in green. Later 0.1 shows as 10.0% in red.
			Assert.True(Rig.Until(() => lBattery.text == "42.0%", 6));
			Assert.Equal(Color.green, lBattery.color);
			Assert.Equal("21.5", lTemperature.text);

			lRig.Receive(Rig.Packet(DeviceDrone.PC_STREAM_ENV, 21.5, 0.1));
			Assert.True(Rig.Until(() => lBattery.text == "10.0%", 6));
			Assert.Equal(Color.red, lBattery.color);
		}
	}

	[Fact]
	public void ConnectionPageShowsIntervalsAndVideoRate()
	{
		using (Rig lRig = new Rig())
		{
			string[] lTexts = { "data_env", "data_gps", "data_pose", "video_status" };
			Text[] lTextObjects = lTexts.Select(t => Rig.Text("LE_Text_Text_" + t + "/Text1")).ToArray();
			// Before any packet or video frame, all four connection texts read No data in red.
			Assert.True(Rig.Until(() => lTextObjects[0].text != "", 6));
			Assert.All(lTextObjects, t => Assert.Equal(new object[] { "No data", Color.red }, new object[] { t.text, t.color }));

			// Every request is answered with an image from the start, and video is then started.
			lRig.ServeSnapshots(0);
			Rig.Frames("click ButtonStartStop");
			// Three rounds of the three stream packets, plus video frames from the server, turn
			// all four texts green. The intervals show as whole milliseconds and the video line as
			// a bare number.
			for (int i = 0; i < 3; i++)
				lRig.Receive(Rig.Packet(2110), Rig.Packet(3110), Rig.Packet(2210));
			Assert.True(Rig.Until(() => lTextObjects[0].text != "No data", 6));
			Assert.All(lTextObjects.Take(3), t => Assert.Matches("^[0-9]+ ms$", t.text));
			Assert.All(lTextObjects, t => Assert.Equal(Color.green, t.color));
			Assert.Matches("^[0-9]+$", lTextObjects[3].text);
		}
	}

	[Fact]
	public void SettingsAreSavedAtEndOfEdit()
	{
		using (Rig lRig = new Rig())
		{
			// Each type command sets the text and raises onEndEdit. That event is where the page
			// is expected to store the option and write it to PlayerPrefs.
			Rig.Frames("type LE_Text_Inputfield_BroadcastIP/InputField2 127.0.0.2",
				"type LE_Text_Inputfield_BroadcastPort/InputField2 7102",
				"type LE_Text_Inputfield_ReceivePort/InputField2 7101",
				"type LE_Text_Inputfield_ImagestreamURL/InputField2 http://127.0.0.1:7180/");
			Options lOptions = Data.mApp.mOptions;
			Assert.Equal(new object[] { "127.0.0.2", 7102, 7101, "http://127.0.0.1:7180/" },
				new object[] { lOptions.pref_network_broadcastIP, lOptions.pref_network_broadcastPort, lOptions.pref_network_receivePort, lOptions.pref_network_imagestreamURL });
			Assert.Equal(new object[] { "127.0.0.2", 7102, 7101, "http://127.0.0.1:7180/" },
				new object[] { PlayerPrefs.GetString("pref_network_broadcastIP"), PlayerPrefs.GetInt("pref_network_broadcastPort"),
					PlayerPrefs.GetInt("pref_network_receivePort"), PlayerPrefs.GetString("pref_network_imagestreamURL") });

			// A port that is not a number leaves both the option and the stored value at 7102.
			Rig.Frames("type LE_Text_Inputfield_BroadcastPort/InputField2 port");
			Assert.Equal(7102, lOptions.pref_network_broadcastPort);
			Assert.Equal(7102, PlayerPrefs.GetInt("pref_network_broadcastPort"));
		}
	}
}
