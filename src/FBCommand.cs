using System;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One step of FBController's queue. A command is finished once its Facebook callback has run,
/// whether it succeeded or not, so a failed step never blocks the steps queued after it.
/// </summary>
public abstract class FBCommand
{
	public enum Command
	{
		EMPTY,
		LOGIN,
		GET_MY_DATA,
		GET_FRIENDS,
		INVITE_FRIENDS,
		POST_HS
	}

	protected FBController controller;

	public bool IsFinished { get; protected set; }

	public static FBCommand CreateCommand(Command command, FBController controller)
	{
		FBCommand c;
		switch (command)
		{
			case Command.LOGIN:
				c = new LoginCommand();
				break;
			case Command.GET_MY_DATA:
				c = new GetMyDataCommand();
				break;
			case Command.GET_FRIENDS:
				c = new GetFriendsCommand();
				break;
			case Command.INVITE_FRIENDS:
				c = new InviteFriendsCommand();
				break;
			case Command.POST_HS:
				c = new PostHSCommand();
				break;
			default:
				c = new EmptyCommand();
				break;
		}
		c.controller = controller;
		return c;
	}

	public abstract void Execute();

	/// <summary>
	/// Marks the command finished and tells whether the result can be used.
	/// </summary>
	protected bool Done(IResult result, string what)
	{
		IsFinished = true;
		if (null == result || !string.IsNullOrEmpty(result.Error) || result.Cancelled)
		{
			Debug.Log("FB " + what + " failed: " + (null == result ? "no result" : (result.Cancelled ? "cancelled" : result.Error)));
			return false;
		}
		Debug.Log("FB " + what + " done: " + result.RawResult);
		return true;
	}

	private class EmptyCommand : FBCommand
	{
		public EmptyCommand()
		{
			IsFinished = true;
		}

		public override void Execute()
		{
		}
	}

	private class LoginCommand : FBCommand
	{
		public override void Execute()
		{
			FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, result =>
			{
				if (Done(result, "login"))
				{
					controller.LoginComlete();
				}
			});
		}
	}

	/// <summary>
	/// The Facebook id becomes the Photon player name, because Chat only connects with a name
	/// under 32 characters, which the generated GUID is not.
	/// </summary>
	private class GetMyDataCommand : FBCommand
	{
		public override void Execute()
		{
			FB.API("/me?fields=id,name", HttpMethod.GET, result =>
			{
				if (Done(result, "get my data"))
				{
					JSONNode me = JSON.Parse(result.RawResult);
					if (!string.IsNullOrEmpty(me["id"]))
					{
						PlayerData playerData = DataHolder.dh.playerData;
						playerData.FBId = me["id"];
						playerData.realName = me["name"];
						DataHolder.dh.Save();
						PhotonNetwork.playerName = playerData.FBId;
					}
				}
			});
		}
	}

	private class GetFriendsCommand : FBCommand
	{
		public override void Execute()
		{
			FB.API("/me/friends?fields=name,id,picture", HttpMethod.GET, result =>
			{
				if (Done(result, "get friends"))
				{
					List<FBFriend> friends = new List<FBFriend>();
					foreach (JSONNode friend in JSON.Parse(result.RawResult)["data"].AsArray.Children)
					{
						friends.Add(new FBFriend(friend));
					}
					controller.SetFriends(friends);
				}
			});
		}
	}

	private class InviteFriendsCommand : FBCommand
	{
		public override void Execute()
		{
			FB.AppRequest(Texts.InviteFBFriendsDesc, title: Texts.InviteFBFriends, callback: result => Done(result, "invite friends"));
		}
	}

	/// <summary>
	/// The description names the high score, or uses the no-score text before the first scored run.
	/// </summary>
	private class PostHSCommand : FBCommand
	{
		public override void Execute()
		{
			int highscore = GameStats.gs.Highscore;
			string description = (0 < highscore) ? Texts.FBFeedScorePre + highscore + Texts.FBFeedScorePost : Texts.FBFeedNoScore;
			FB.FeedShare(
				link: new Uri("market://details?id=" + Application.bundleIdentifier),
				linkName: Texts.FBFeedLinkName,
				linkCaption: Texts.FBFeedLinkCap,
				linkDescription: description,
				callback: result => Done(result, "post high score"));
		}
	}
}
