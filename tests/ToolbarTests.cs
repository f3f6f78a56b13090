/*
 * Exercises the toolbar. The video button toggles a snapshot feed, fetched from Rig's HTTP server,
 * into a RawImage. The navigation buttons, touches, keys and mouse drags move and turn the main
 * camera, and the centre button steps through the presets. Poses are compared within 0.01 of the
 * expected values.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolbarTests
{
	[Fact]
	public void CameraFeedShowsSnapshotsStopsAndRetriesFailures()
	{
		using (Rig lRig = new Rig())
		{
			Text lLabel = Rig.Text("ButtonStartStop/Text");
			Assert.Equal("Start Video", lLabel.text);
			// GameObject.Find sees only active objects, so the video image stays hidden until
			// video starts.
			Assert.Null(GameObject.Find("RawImageVideo"));

			// refused while nothing listens, then one 404, then images
			Rig.Frames("click ButtonStartStop");
			Assert.Equal("Stop Video", lLabel.text);
			RawImage lImage = Rig.Find<RawImage>("RawImageVideo");
			Rig.Frames("wait 0.5");
			// The server fails the first request it answers with 404, so the image only appears
			// after a retry.
			lRig.ServeSnapshots(1);
			Assert.True(Rig.Until(() => lImage.texture != null, 6));
			Assert.Equal(new[] { 320, 240 }, new[] { lImage.texture.width, lImage.texture.height });
			Assert.True(lRig.mRequests >= 2);
			Texture lFirst = lImage.texture;
			Assert.True(Rig.Until(() => lImage.texture != lFirst, 6));
			// A destroyed Unity object compares equal to null, so this shows the replaced texture
			// was destroyed.
			Assert.True(lFirst == null, "the replaced snapshot is destroyed");

			// stopped and started again while a request is in flight: one chain, one request a frame
			Player.Command("click ButtonStartStop");
			Player.Command("click ButtonStartStop");
			int lBefore = lRig.mRequests;
			for (int i = 0; i < 20; i++)
			{
				Thread.Sleep(50);
				Player.Frame();
			}
			Assert.InRange(lRig.mRequests - lBefore, 1, 21);

			Texture lLast = lImage.texture;
			// Stopping destroys the last snapshot, clears the image and hides its object.
			Rig.Frames("click ButtonStartStop");
			Assert.Equal("Start Video", lLabel.text);
			Assert.True(lLast == null, "the last snapshot is destroyed");
			Assert.Null(lImage.texture);
			Assert.False(lImage.gameObject.activeSelf);
		}
	}

	static void AssertPose(Vector3 aPosition, Vector3 aAngles)
	{
		Transform lCamera = Camera.main.transform;
		Assert.True(Vector3.Distance(aPosition, lCamera.position) < 0.01f, lCamera.position.ToString());
		Assert.True(Vector3.Distance(aAngles, lCamera.eulerAngles) < 0.01f, lCamera.eulerAngles.ToString());
	}

	[Fact]
	public void NavigationMovesAndTurnsTheCamera()
	{
		using (Rig lRig = new Rig())
		{
			AssertPose(new Vector3(0, 1, -10), new Vector3(0, 0, 0));
			// Plus moves the camera 1 forward along z. Spreading two touches apart by 50 px does
			// the same.
			Rig.Frames("click Button_Plus");
			AssertPose(new Vector3(0, 1, -9), new Vector3(0, 0, 0));
			Rig.Frames("touch 0 began 300 300", "touch 1 began 400 300", "touch 1 moved 450 300", "touch 0 ended 300 300", "touch 1 ended 450 300");
			AssertPose(new Vector3(0, 1, -8), new Vector3(0, 0, 0));
			// With LeftShift held, Up turns the camera 1 degree about y and leaves its position.
			Rig.Frames("key LeftShift down", "click Button_Up", "key LeftShift up");
			AssertPose(new Vector3(0, 1, -8), new Vector3(0, 1, 0));

			// a 60 pixel drag is a tenth of the 600 pixel high view: 6 of its 60 degrees
			Rig.Frames("mouse 1 down 400 300", "move 460 300", "mouse 1 up 460 300");
			AssertPose(new Vector3(0, 1, -8), new Vector3(0, 355, 0));

			// Center steps through the presets: Tower at (10, 15, -5), then Gate, then back to the
			// default pose.
			Rig.Frames("click Button_Center");
			Assert.Equal("Camera set to: Tower", Rig.Text("Text_Status").text);
			Assert.True(Vector3.Distance(new Vector3(10, 15, -5), Camera.main.transform.position) < 0.01f);
			Rig.Frames("click Button_Center");
			Assert.Equal("Camera set to: Gate", Rig.Text("Text_Status").text);
			Rig.Frames("click Button_Center");
			Assert.Equal("Default Camera", Rig.Text("Text_Status").text);
			AssertPose(new Vector3(0, 1, -10), new Vector3(0, 0, 0));
		}
	}
}
