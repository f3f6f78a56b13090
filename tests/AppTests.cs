using System.Linq;
using UnityEngine;
using Xunit;

public class AppTests
{
	[Fact]
	public void StartsFromPlayerPrefsAndTakesTelemetry()
	{
		using (Rig lRig = new Rig())
		{
			Assert.NotNull(Data.mApp);
			Assert.Equal("127.0.0.1", Data.mApp.mOptions.pref_network_broadcastIP);
			Assert.Equal(lRig.mReceivePort, Data.mApp.mOptions.pref_network_receivePort);
			Assert.Equal("Default Camera", Rig.Text("Text_Status").text);

			lRig.Receive(Rig.Packet(DeviceDrone.PC_STREAM_ENV, 21.5, 0.42));
			Assert.Equal(21.5, Data.mApp.mSensorMaster.mDataEnvTemp);
		}
	}
}
