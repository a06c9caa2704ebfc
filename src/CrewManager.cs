/*
 * Sends crew commands to the game server as JSON over HTTP and passes each reply to a scene
 * singleton or to a GameObject registered for results. Most public methods build a JSONObject with
 * a "cmd" field, usually adding the session and player name from ServerManager.instance. When
 * @global.showServerResponses is set, they log that object, then start a coroutine on the WWW that
 * ServerManager.instance.DoJSONRequestOverHTTP returns. Each coroutine waits for the download and
 * counts a reply as successful only if it has no network error and its "error" field prints as
 * null. It then reads "result" and calls the matching success or failure callback. Join, leave and
 * privilege replies read the target registered through SetResultMessage and then clear it.
 * GetSpecificCrew reads the same registration but leaves it in place.
 */
#define USE_LOGS

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Each request method returns as soon as its coroutine starts. Replies arrive in later frames, in
/// whatever order the server answers them, so callers must wait for the callbacks rather than rely
/// on return values.
/// </summary>
public class CrewManager : MonoBehaviour
{
	//-----------------------------------------------
	//  enums
	//-----------------------------------------------
	public enum crewSizes
	{
		/// <summary>
		/// The enum has five sizes in this order, and crewSizeValues also holds five numbers, so
		/// matching them by position pairs SLOOP with 10 and GRAND_FRIGATE with 50.
		/// </summary>
		SLOOP,
		BRIG,
		GALLEON,
		FRIGATE,
		GRAND_FRIGATE
	}
	
	//-----------------------------------------------
	//  fields
	//-----------------------------------------------
	public static CrewManager instance;
	
	/// <summary>
	/// These are member counts rising in steps of 10, one per crewSizes member in declaration
	/// order.
	/// </summary>
	public static int [ ] crewSizeValues = {10,20,30,40,50};
	
	/// <summary>
	/// 20 is the same value as crewSizeValues[1], the entry that sits beside BRIG.
	/// </summary>
	public static int defaultCrewSize = 20;
	
	/// <summary>
	/// ParseCrewInfoResult clones this for each crew_info reply it parses, then fills in the
	/// opponent name, Elo, deck and hero.
	/// </summary>
	public MissionData missionDataPrefab;
	
	/// <summary>
	/// The public-crew and attackable-crew lists clone this once per entry, and so does
	/// ParseCrewResult.
	/// </summary>
	public CrewData crewDataPrefab;
	
	/// <summary>
	/// ParseCrewResult clones this once per entry in a crew's "members" array.
	/// </summary>
	public CrewMember crewMemberPrefab;
	
	/// <summary>
	/// WaitForGetMessagesRequest clones this once per post in a crew_msgs reply.
	/// </summary>
	public MessageData messageDataPrefab;
	
	/// <summary>
	/// The object that receives result callbacks by SendMessage. Join, leave and privilege replies
	/// copy it and then clear it, so each registration serves one of those replies. GetSpecificCrew
	/// reads it without clearing it.
	/// </summary>
	public GameObject messageOnResult;
	
	/// <summary>
	/// The method name that SendMessage calls on messageOnResult when the request succeeds. A leave
	/// reply skips the call if this name is empty.
	/// </summary>
	public string successMessage;
	
	/// <summary>
	/// The method name called on messageOnResult when the request fails, with the error text as its
	/// argument. A leave reply skips the call if this name is empty.
	/// </summary>
	public string failMessage;
	
	public DateTime crewSeasonEnd;
	
	/// <summary>
	/// A successful join reply sets this to true. Nothing in this class sets it back to false, and
	/// a leave reply does not change it.
	/// </summary>
	public bool crewJoined;
	
	
	//-----------------------------------------------
	//  Awake
	//-----------------------------------------------
	void Awake()
	{
		// Each Awake overwrites the static reference, so if several CrewManager objects exist, the
		// one that woke last receives every static call.
		instance = this;
	}
	
	
	//-----------------------------------------------
	//  NewCrew
	//-----------------------------------------------
	public void NewCrew( string crewName, bool isPrivate, int maxSize )
	{
		MyUtils.Log( "Creating new crew", false );
	
		// The request carries the crew name, the privacy flag, the size limit and the creator's
		// session and name, all in one object.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "new_crew" );
		json.AddField( "crew_name", crewName );
		// This sends privacy as a JSON boolean. SetCrewOptions sends the same setting as 1 or 0.
		json.AddField( "private", isPrivate );
		json.AddField( "max_size", maxSize );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		
		// The outgoing JSON is written to the log only while @global.showServerResponses is true,
		// and the same check applies to every request and reply in this class.
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), false );
		}
		
		// The request starts at once, and the coroutine holds the WWW until the download finishes.
		// The new crew id then reaches NewCrewDialog rather than this method's caller.
		StartCoroutine( WaitForNewCrewRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForNewCrewRequest
	//-----------------------------------------------
	protected IEnumerator WaitForNewCrewRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "new_crew got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			// A JSON null in "error" prints as the word null, while a string prints with its
			// quotes, which Trim then removes. For example, an error field of "crew exists" (in
			// quotes) becomes crew exists, and a JSON null becomes null, which the next check
			// treats as success.
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				// result object
				JSONObject result = json.GetField( "result" );
				// A missing or falsy "result" skips the callback entirely, so NewCrewDialog
				// receives neither success nor failure in that case.
				if ( result )
				{
					// The JSON number is cast down to int. Here the new crew's id is read from
					// "crew_id", and the dialog receives only that id, not a CrewData.
					int id = ( int )result.GetField("crew_id").i;

					// notify
					if ( NewCrewDialog.instance )
					{
						// The dialog is notified only if one exists in the scene when the reply
						// arrives, and if none exists the id is dropped.
						NewCrewDialog.instance.MakeCrewSuccess( id );
					}
				}
			}
			else
			{
				MyUtils.LogError( "new_crew error: " + errorMsg, false );

				if ( NewCrewDialog.instance )
				{
					// Server-side errors and network errors both end up in MakeCrewFailed, each
					// carrying the text it came with.
					NewCrewDialog.instance.MakeCrewFailed( errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "new_crew error: " + www.error, false );
			if ( NewCrewDialog.instance )
			{
				NewCrewDialog.instance.MakeCrewFailed( www.error );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  GetPublicCrews
	//-----------------------------------------------
	public void GetPublicCrews( int numToGet )
	{
		MyUtils.Log( "Searching for crews to join...", false );
	
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		// This command sends no session or name, so the list request does not identify the player.
		json.AddField( "cmd", "get_crews" );
		// The number is passed through as the requested count, and this method does no clamping.
		json.AddField( "num", numToGet );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), false );
		}
		
		// Results go to CrewSceneManager.instance, not back to the caller.
		StartCoroutine( WaitForGetPublicCrewsRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetPublicCrewsRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetPublicCrewsRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "get_crews got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				// result object
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					// If either "result" or "crews" is missing, the reply takes the same failure
					// path, which reports a fixed message to CrewSceneManager.
					JSONObject crews = result.GetField("crews");
					if ( crews )
					{
						List<CrewData> crewList = new List<CrewData>();

						// Each array element becomes one CrewData. An empty array still counts as
						// success and sends an empty list.
						foreach ( JSONObject crew in crews.list )
						{
							// Every entry is a fresh prefab clone, so each listed crew adds a
							// scene object that the receiver holds through the list.
							CrewData thisCrew = Instantiate( crewDataPrefab ) as CrewData;

							thisCrew.crew_name = crew.GetField("name").str;
							// In get_crews replies the id key is "crew_id". In
							// get_attackable_crews and ParseCrewResult it is "id".
							thisCrew.crew_id = ( int )crew.GetField("crew_id").i;
							thisCrew.size = ( int )crew.GetField("size").i;
							thisCrew.max_size = ( int )crew.GetField("max_size").i;
							thisCrew.elo = ( int )crew.GetField("elo").i;
							
							crewList.Add( thisCrew );
						}
						if ( CrewSceneManager.instance )
						{
							// The list is built in full before anyone is notified, so the receiver
							// sees every crew at once or, if the scene manager is absent, none of
							// them.
							CrewSceneManager.instance.GetPublicCrewSuccess( crewList );
						}
					}
					else
					{
						// Only the log text tells a missing "result" apart from a missing "crews";
						// the UI receives the same message in both cases.
						MyUtils.Log( "Empty get_crews response!", false );
						if ( CrewSceneManager.instance )
						{
							CrewSceneManager.instance.GetPublicCrewFailure( "Unable to find crews to join at this time" );
						}
					}
				}
				else
				{
					MyUtils.Log( "Empty get_crews response!", false );
					if ( CrewSceneManager.instance )
					{
						CrewSceneManager.instance.GetPublicCrewFailure( "Unable to find crews to join at this time" );
					}
				}
			}
			else
			{
				MyUtils.LogError( "get_crews error: " + errorMsg, false );
				if ( CrewSceneManager.instance )
				{
					CrewSceneManager.instance.GetPublicCrewFailure( errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "get_crews error: " + www.error, false );
			if ( CrewSceneManager.instance )
			{
				CrewSceneManager.instance.GetPublicCrewFailure( www.error );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  JoinCrew
	//-----------------------------------------------
	public void JoinCrew( int id )
	{
		MyUtils.Log( "joining crew id = " + id, false );

		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "join_crew" );
		json.AddField( "crew_id", id );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		// The timestamp is taken when the request is sent, before the server answers, so it
		// changes whether or not the join succeeds.
		Player.instance.crewJoinedTimestamp = SystemTime.Now;
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), false );
		}
		
		StartCoroutine( WaitForJoinCrewRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForJoinCrewRequest
	//-----------------------------------------------
	protected IEnumerator WaitForJoinCrewRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;
		
		// The registered target and method names are copied to locals before ClearMessage empties
		// the fields.
		GameObject objToMessage = messageOnResult;
		string objFailed = failMessage;
		string objSuccess = successMessage;
		// The fields are cleared before any callback runs. That way, a callback that calls
		// SetResultMessage for a follow-up request keeps its new registration, and a later reply
		// cannot reuse this one.
		ClearMessage( );

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "join_crew got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField( "error" ).ToString( ).Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				if ( objToMessage )
				{
					// This calls SendMessage with Unity's default options, which require a
					// receiver, and it sends no argument.
					objToMessage.SendMessage( objSuccess );
				}
				
				// The join is recorded locally only after the server confirms it.
				crewJoined = true;
				// Announces the join to the crew board as a type 1 post through PostMessage, which
				// starts a second request of its own.
				PostMessage( "<color=white>" + Player.instance.displayName + " has joined the crew!", 1 );
			}
			else
			{
				MyUtils.LogError( "join_crew error: " + errorMsg, false );
				
				if ( objToMessage )
				{
					// The failure method receives the trimmed server error text as its single
					// argument.
					objToMessage.SendMessage( objFailed, errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "join_crew error: " + www.error, false );
			if ( objToMessage )
			{
				objToMessage.SendMessage( objFailed, www.error );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  LeaveCrew
	//-----------------------------------------------
	public void LeaveCrew( )
	{
		// The farewell post is started before the leave_crew request, while the player is still a
		// member. The two replies are handled independently.
		PostMessage( "<color=white>" + Player.instance.displayName + " has left the crew!", 1 );

		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "leave_crew" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), false );
		}
		
		// Unlike the join handler, the leave handler checks that the method names are not empty
		// and passes DontRequireReceiver.
		StartCoroutine( WaitForLeaveCrewRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForLeaveCrewRequest
	//-----------------------------------------------
	protected IEnumerator WaitForLeaveCrewRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;
		
		GameObject objToMessage = messageOnResult;
		string objFailed = failMessage;
		string objSuccess = successMessage;
		ClearMessage( );

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "leave_crew got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				// A confirmed leave resets the player's crew gold bonus to zero. Failed leaves
				// leave the bonus unchanged.
				Player.instance.crewGoldBonus = 0f;
				// An empty method name skips the callback. With DontRequireReceiver, a target that
				// has no such method is ignored rather than logged.
				if ( objToMessage && objSuccess != string.Empty )
				{
					// A null argument is sent, so the success method receives no crew data.
					objToMessage.SendMessage( objSuccess, null, SendMessageOptions.DontRequireReceiver );
				}
			}
			else
			{
				MyUtils.LogError( "leave_crew error: " + errorMsg, false );
				
				if ( objToMessage && objFailed != string.Empty )
				{
					objToMessage.SendMessage( objFailed, errorMsg, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
		else
		{
			MyUtils.LogError( "leave_crew error: " + www.error, false );
			if ( objToMessage && objFailed != string.Empty )
			{
				objToMessage.SendMessage( objFailed, www.error, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  SetResultMessage
	//-----------------------------------------------
	public void SetResultMessage( GameObject toMessage, string onSuccess, string onFailure )
	{
		// Must be called before the request whose reply should reach this target. It is read when
		// the reply arrives, not when the request is sent.
		messageOnResult = toMessage;
		failMessage = onFailure;
		successMessage = onSuccess;
	}
	
	
	//-----------------------------------------------
	//  ClearMessage
	//-----------------------------------------------
	void ClearMessage( )
	{
		// Resets the target to nothing and both names to empty. The leave handler checks for empty
		// names, and the targets are skipped while null.
		messageOnResult = null;
		failMessage = string.Empty;
		successMessage = string.Empty;
	}
	
	
	//-----------------------------------------------
	//  GetCurrentCrew
	//-----------------------------------------------
	public void GetCurrentCrew(  )
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		// Asks for the crew of the player identified by session and name. The server picks the
		// crew, so no crew id is sent.
		json.AddField( "cmd", "my_crew" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), false );
		}
		
		StartCoroutine( WaitForGetCurrentCrewRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetCurrentCrewRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetCurrentCrewRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "my_crew got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField( "error" ).ToString( ).Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					// The whole result object is treated as a crew record and parsed by
					// ParseCrewResult into a new CrewData.
					CrewData newCrew = ParseCrewResult( result );

					if ( CrewSceneManager.instance )
					{
						CrewSceneManager.instance.GetCurrentCrewSuccess( newCrew );
					}
				}
				else
				{
					MyUtils.LogError( "my_crew missing results!", false );
					if ( CrewSceneManager.instance )
					{
						// A reply without "result" is reported as "No results found" rather than
						// with the server's own text, since that text was null.
						CrewSceneManager.instance.GetCurrentCrewFailure( "No results found" );
					}
				}
			}
			else
			{
				MyUtils.LogError( "my_crew error: " + errorMsg, false );
				if ( CrewSceneManager.instance )
				{
					CrewSceneManager.instance.GetCurrentCrewFailure( errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "my_crew error: " + www.error, false );
			if ( CrewSceneManager.instance )
			{
				CrewSceneManager.instance.GetCurrentCrewFailure( www.error );
			}
		}
	}
		
	//---------------------------------
	// ParseCrewResult
	//---------------------------------
	public CrewData ParseCrewResult( JSONObject crew )
	{
		// The clone is made before the null check. A falsy input therefore yields a CrewData that
		// still holds the prefab's default values, and callers always get an object back.
		CrewData newCrew = Instantiate( crewDataPrefab ) as CrewData;
		
		// The code reads each field below without checking that it exists, except the member stats
		// block guarded by HasField.
		if ( crew )
		{
			// This parser reads the crew id from "id", not the "crew_id" key used in list replies.
			newCrew.crew_id = ( int )crew.GetField("id").i;
			newCrew.crew_name = crew.GetField("name").str;
			newCrew.tagline = crew.GetField("tagline").str;
			newCrew.elo = ( int )crew.GetField("elo").i;
			newCrew.size = ( int )crew.GetField("size").i;
			newCrew.skulls = ( int )crew.GetField("skulls").i;
			newCrew.max_size = ( int )crew.GetField("max_size").i;
			
			// Privacy arrives as an integer. Only 1 means private, and any other number, such as 0
			// or 2, sets crew_private to false.
			int privateInt = ( int )crew.GetField("private").i;
			if ( privateInt == 1 )
			{
				newCrew.crew_private = true;
			}
			else
			{
				newCrew.crew_private = false;
			}
			
			// DateTime.TryParse sets its out value to DateTime.MinValue when parsing fails, so an
			// unparsable "created" string leaves created at MinValue instead of throwing.
			DateTime.TryParse( crew.GetField("created").str, out newCrew.created );
			newCrew.creator = crew.GetField("creator").str;
			
			// The current defensive and offensive opponents are each stored as a crew name, a time
			// and a win count, with times parsed the same way as created.
			newCrew.defCrew = crew.GetField("def_crew").str;
			DateTime.TryParse( crew.GetField("def_time").str, out newCrew.defTime );
			newCrew.defWins = ( int )crew.GetField("def_wins").i;
			
			newCrew.offCrew = crew.GetField("off_crew").str;
			string offTime = crew.GetField("off_time").str;
			DateTime.TryParse( offTime, out newCrew.offTime );
			newCrew.offWins = ( int )crew.GetField("off_wins").i;
			
			// The previous defensive and offensive battles each store a result code, an Elo change
			// and the win counts of both sides, copied as ints without interpretation.
			newCrew.prevDefCrew = crew.GetField("prev_def_crew").str;
			newCrew.prevDefResult = ( int )crew.GetField("prev_def_result").i;
			newCrew.prevDefEloChange = ( int )crew.GetField("prev_def_elo_chg").i;
			newCrew.prevDefWins = ( int )crew.GetField("prev_def_wins").i;
			newCrew.prevDefOpponentWins = ( int )crew.GetField("prev_def_opp_wins").i;
			DateTime.TryParse( crew.GetField("prev_def_time").str, out newCrew.prevDefTime );
			
			newCrew.prevOffCrew = crew.GetField("prev_off_crew").str;
			newCrew.prevOffResult = ( int )crew.GetField("prev_off_result").i;
			newCrew.prevOffEloChange = ( int )crew.GetField("prev_off_elo_chg").i;
			newCrew.prevOffWins = ( int )crew.GetField("prev_off_wins").i;
			newCrew.prevOffOpponentWins = ( int )crew.GetField("prev_off_opp_wins").i;
			DateTime.TryParse( crew.GetField("prev_off_time").str, out newCrew.prevOffTime );

			// Each entry in "members" becomes one cloned CrewMember, added to the crew's members
			// list in server order.
			JSONObject members = crew.GetField( "members" );
			foreach ( JSONObject member in members.list )
			{
				CrewMember newMember = Instantiate( crewMemberPrefab ) as CrewMember;
				
				newMember.member_name = member.GetField("name").str;
				newMember.alias = member.GetField("alias").str;
				newMember.member_elo = ( int )member.GetField("elo").i;
				// Win and loss stats are read only when "crew_win" is present, and the other five
				// stat keys are then read on the assumption that they come with it. If "crew_win"
				// is missing, all six fields keep the prefab's values.
				if ( member.HasField( "crew_win" ) )
				{
					newMember.crew_win = ( int )member.GetField("crew_win").i;
					newMember.crew_lose = ( int )member.GetField("crew_lose").i;
					newMember.crew_off_win = ( int )member.GetField("crew_off_win").i;
					newMember.crew_off_lose = ( int )member.GetField("crew_off_lose").i;
					newMember.crew_def_win = ( int )member.GetField("crew_def_win").i;
					newMember.crew_def_lose = ( int )member.GetField("crew_def_lose").i;
				}
								
				// The integer is cast to CrewMember.privledges directly. A C# enum cast accepts
				// any int, so a code the enum does not define still passes through as a numeric
				// value.
				int privilege = ( int )member.GetField("privilege").i;
				newMember.privledge = ( CrewMember.privledges )privilege;
				
				// The member's last activity time uses TryParse, so a bad string leaves
				// DateTime.MinValue.
				string timeStamp = member.GetField("time").str;
				DateTime.TryParse( timeStamp, out newMember.activity_time );
				
				// Members are appended to whatever list the clone already holds from the prefab.
				newCrew.members.Add ( newMember );
			}
		}
		
		// The returned object is a live scene clone, and the caller passes it on to the UI.
		return newCrew;
	}
	
	//---------------------------------
	// crew_opts
	//---------------------------------
	public void SetCrewOptions( string tagline, bool isPrivate, int maxSize )
	{	
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "crew_opts" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		json.AddField( "tagline", tagline );
		// The crew_opts request sends privacy as 1 or 0, unlike the boolean in new_crew.
		json.AddField( "private", isPrivate?1:0 );
		json.AddField( "max_size", maxSize );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForSetCrewOptionsRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForSetCrewOptionsRequest
	//-----------------------------------------------
	protected IEnumerator WaitForSetCrewOptionsRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_opts got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				// CrewOptions.instance is called directly, without the existence check that the
				// other handlers make.
				CrewOptions.instance.CrewOptionsSuccess( );
			}
			else
			{
				MyUtils.LogError( "crew_opts error: " + errorMsg, false );
				CrewOptions.instance.CrewOptionsFailed( errorMsg );
			}
		}
		else
		{
			MyUtils.LogError( "crew_opts error: " + www.error, false );
			CrewOptions.instance.CrewOptionsFailed( www.error );
		}
	}
	
	
	//-----------------------------------------------
	//  ChangePrivilege
	//-----------------------------------------------
	public void ChangePrivilege( string user_name, int privilege )
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "crew_priv" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		json.AddField( "user_name", user_name );
		// The privilege is sent as a raw integer, and the server applies it to user_name.
		json.AddField( "privilege", privilege );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForChangePrivilegeRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForChangePrivilegeRequest
	//-----------------------------------------------
	protected IEnumerator WaitForChangePrivilegeRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;
		
		// These lines use the same copy-then-clear pattern as the join handler, so a registration
		// made by SetResultMessage serves only this reply.
		GameObject objToMessage = messageOnResult;
		string objFailed = failMessage;
		string objSuccess = successMessage;
		ClearMessage( );

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_priv got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				// A registered target takes priority. PromoteDialog is notified only when no
				// target was registered.
				if ( objToMessage )
				{
					objToMessage.SendMessage( objSuccess );
				}
				else if ( PromoteDialog.instance )
				{
					// PromoteSuccess receives no argument, so it cannot tell which member was
					// changed.
					PromoteDialog.instance.PromoteSuccess( );
				}
			}
			else
			{
				MyUtils.LogError( "crew_priv error: " + errorMsg, false );
				
				if ( objToMessage )
				{
					objToMessage.SendMessage( objFailed, errorMsg );
				}
				else if ( PromoteDialog.instance )
				{
					PromoteDialog.instance.PromoteFailed( errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "crew_priv error: " + www.error, false );
			if ( objToMessage )
			{
				objToMessage.SendMessage( objFailed, www.error );
			}
			else if ( PromoteDialog.instance )
			{
				PromoteDialog.instance.PromoteFailed( www.error );
			}
		}
	}
	
	//---------------------------------
	// crew_kick
	//---------------------------------
	public void KickPlayer( string user_name )
	{
		MyUtils.Log( "removing " + user_name + " from crew...", false );

		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "crew_kick" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		// The target player is named by user_name, while the kicking player is identified by
		// session and name.
		json.AddField( "user_name", user_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForKickPlayerRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForKickPlayerRequest
	//-----------------------------------------------
	protected IEnumerator WaitForKickPlayerRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_kick got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				if ( ViewPlayerDialog.instance )
				{
					// Only a successful kick reaches the UI. Server and network failures are only
					// logged, so ViewPlayerDialog receives no failure call.
					ViewPlayerDialog.instance.KickSuccess( );
				}
			}
			else
			{
				// No dialog is told about this failure.
				MyUtils.LogError( "crew_kick error: " + errorMsg, false );
			}
		}
		else
		{
			MyUtils.LogError( "crew_kick error: " + www.error, false );
		}
	}
	
	
	//-----------------------------------------------
	//  GetMessages
	//-----------------------------------------------
	public void GetMessages( int all )
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "crew_msgs" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		// The all value is passed through as an integer.
		json.AddField( "all", all );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetMessagesRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetMessagesRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetMessagesRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		yield return www;

		// The panel is read after the download completes, so replies go to whichever crew panel is
		// current at that moment, not to the one open when the request was made.
		MessagesPanel currentInstance = MessagesPanel.crewInstance;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_msgs got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				// result object
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					// When "posts" is absent, only a log line follows and the panel gets neither a
					// success nor a failure call.
					JSONObject posts = result.GetField( "posts" );
					if ( posts )
					{
						List<MessageData> messages = new List<MessageData>();

						// Each post becomes one MessageData clone, in server order, and the list
						// goes to the panel only after every post has been read.
						foreach ( JSONObject post in posts.list )
						{
							MessageData thisMessage = Instantiate( messageDataPrefab ) as MessageData;

							// Going through ToString and Trim accepts an id sent as a number or as
							// a quoted string, so 42 and "42" (in quotes) both give 42. A
							// non-numeric id makes long.Parse throw, which stops the coroutine
							// before any panel callback.
							string idString = post.GetField("id").ToString( ).Trim( new char[]{ '"' } );
							thisMessage.id = long.Parse( idString );
							thisMessage.sender_name = post.GetField("name").str;
							thisMessage.sender_alias = post.GetField("alias").str;
							string timestamp = post.GetField("timestamp").str;
							DateTime.TryParse( timestamp, out thisMessage.timeStamp );
							// The post body is kept as a raw JSONObject. Its "text" and "type"
							// fields, as built by PostMessage(string, int), are read by other
							// code.
							thisMessage.postObj = post.GetField("post");							
							
							messages.Add( thisMessage );
						}
						
						if ( currentInstance )
						{
							// The panel is called only if one existed when the reply arrived.
							currentInstance.MessagesRecieved( messages );
						}
					}
					else
					{
						// An empty result without posts counts as neither success nor failure.
						MyUtils.Log( "no posts found", false );
					}
				}
				else
				{
					MyUtils.LogError( "crew_msgs missing results!", false );
					if ( currentInstance )
					{
						currentInstance.MessagesFailed( "No messages are available." );
					}
				}
			}
			else
			{
				MyUtils.LogError( "crew_msgs error: " + errorMsg, false );
				if ( currentInstance )
				{
					currentInstance.MessagesFailed( errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "crew_msgs error: " + www.error, false );
			if ( currentInstance )
			{
				currentInstance.MessagesFailed( www.error );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  DeleteMessage
	//-----------------------------------------------
	public void DeleteMessage( long messageID )
	{
		MyUtils.Log( "deleting message id = " + messageID, false );
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "del_crew_msg" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		// The message is named only by its numeric id.
		json.AddField( "id", messageID );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetDeleteMessage( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetDeleteMessage
	//-----------------------------------------------
	protected IEnumerator WaitForGetDeleteMessage( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "del_crew_msg got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			// A successful delete does nothing further, and failures are only logged. The caller
			// is never told the outcome.
			if ( errorMsg == "null" )
			{
			}
			else
			{
				MyUtils.LogError( "del_crew_msg error: " + errorMsg, false );
			}
		}
		else
		{
			MyUtils.LogError( "del_crew_msg error: " + www.error, false );
		}
	}
	
	
	//-----------------------------------------------
	//  PostMessage
	//-----------------------------------------------
	public void PostMessage( JSONObject message )
	{
		MyUtils.Log( "posting message...", false );
		// The post object is nested under "post" unchanged, together with the sender's session and
		// name.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "crew_post" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		json.AddField( "post", message );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForPostMessage( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	/// <summary>
	/// A convenience overload that wraps text and a type number into a post object. The join and
	/// leave notices use type 1 with a rich-text color prefix.
	/// </summary>
	public void PostMessage( string message, int type )
	{
		// The post built here has exactly two fields, "text" and "type".
		JSONObject json = new JSONObject();
		json.AddField( "text", message );
		json.AddField( "type", type );
		
		PostMessage( json );
	}

	//-----------------------------------------------
	//  WaitForPostMessage
	//-----------------------------------------------
	protected IEnumerator WaitForPostMessage( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		// The panel is read when the reply arrives, as in WaitForGetMessagesRequest.
		MessagesPanel currentInstance = MessagesPanel.crewInstance;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_post got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				JSONObject result = json.GetField( "result" );
				// Success needs both a result and an "id" in it. A successful reply without an id
				// produces no callback at all.
				if ( result && result.HasField("id") )
				{
					// The new post's id is parsed the same way as message ids, so a number and a
					// quoted string both work.
					string idString = result.GetField( "id" ).ToString( ).Trim( new char[]{ '"' } );
					
					long id = long.Parse( idString );
					if ( currentInstance )
					{
						currentInstance.MessagePostSucceeded( id );
					}
				}
			}
			else
			{
				// Post failures reach the panel but are not logged here, unlike most handlers.
				if ( currentInstance )
				{
					currentInstance.MessagePostFailed( errorMsg );
				}
			}
		}
		else
		{
			if ( currentInstance )
			{
				currentInstance.MessagePostFailed( www.error );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  SendCrewInvite
	//-----------------------------------------------
	public void SendCrewInvite( string player, string message )
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
	
		MyUtils.Log( "sending invite to player = " + player + " message = " + message, false );
	
		json.AddField( "cmd", "crew_invite" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		// The invited player is named in "target", and the free-text message goes with the invite.
		json.AddField( "target", player );
		json.AddField( "message", message );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForSendCrewInviteRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForSendCrewInviteRequest
	//-----------------------------------------------
	protected IEnumerator WaitForSendCrewInviteRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_invite got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			// The trimmed error text is logged every time, including the word null on success.
			MyUtils.Log("errorMsg = " + errorMsg, false);
			
			if ( errorMsg == "null" )
			{
				MyUtils.Log("invitesuccess", false);
				if ( InvitePlayersDialog.instance )
				{
					// InvitePlayersDialog receives success or failure only if it exists when the
					// reply arrives.
					InvitePlayersDialog.instance.InviteSuccess( );
				}
			}
			else
			{
				MyUtils.LogError( "crew_invite error: " + errorMsg, false );
				
				if ( InvitePlayersDialog.instance )
				{
					InvitePlayersDialog.instance.InviteFailure( errorMsg );
				}
			}
		}
		else
		{
			if ( InvitePlayersDialog.instance )
			{
				InvitePlayersDialog.instance.InviteFailure( www.error );
			}
			
			MyUtils.LogError( "crew_invite error: " + www.error, false );
		}
	}
	
	
	//---------------------------------
	// GetLeaderboard
	//---------------------------------
	public void GetLeaderboard( int numToShow, int isTop, string crewName )
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "get_crewleader" );
		json.AddField( "num", numToShow );
		// Here "name" carries the crew name passed in, not the player name used by most other
		// commands, and the request sends no session.
		json.AddField( "name", crewName );
		// top is sent as an integer flag, and the reply carries it back.
		json.AddField( "top", isTop );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetLeaderboardRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetLeaderboardRequest
	//-----------------------------------------------
	IEnumerator WaitForGetLeaderboardRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "get_leader got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			// This handler does not trim quotes. A JSON null still prints as null and matches
			// below, but a string error reaches GetCrewLeaderboardFailed with its surrounding
			// quotes.
			string errorMsg = json.GetField("error").ToString( );
			
			if ( errorMsg == "null" )
			{
				JSONObject results = json.GetField( "result" );
				// The ranking array goes to LeaderboardManager unparsed.
				JSONObject ranking = results.GetField( "ranking" );
				// The top flag is read back from the reply, so the UI follows what the server
				// answered rather than the value that was sent.
				bool isTop = ( ( int )results.GetField("top").i == 1 );
				LeaderboardManager.instance.GetCrewLeaderboardSuccess( isTop, ranking );
			}
			else
			{
				// LeaderboardManager.instance is called directly, without the existence check that
				// most handlers make.
				LeaderboardManager.instance.GetCrewLeaderboardFailed( errorMsg );
			}
			
			errorMsg = string.Empty;
		}
		else
		{
			MyUtils.LogError( "get_leader error: " + www.error, false );
			LeaderboardManager.instance.GetCrewLeaderboardFailed( www.error );
		}
	}
	
	
	//-----------------------------------------------
	//  GetSpecificCrew
	//-----------------------------------------------
	public void GetSpecificCrew( string crew_name )
	{
		MyUtils.Log( "Retrieving crew " + crew_name, false );
	
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "get_specific_crew" );
		// Looks the crew up by name, without session or player name.
		json.AddField( "crew_name", crew_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetSpecificCrewRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetSpecificCrewRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetSpecificCrewRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "get_specific_crew got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					// Parsed with ParseCrewResult, the same parser used for the player's own crew.
					CrewData crew = ParseCrewResult( result );
					// These fields are read directly and not cleared, so a single SetResultMessage
					// call stays active for later GetSpecificCrew replies and also for the next
					// join, leave or privilege reply.
					if ( messageOnResult )
					{
						messageOnResult.SendMessage( successMessage, crew );
					}
				}
				else
				{
					MyUtils.LogError( "get_specific_crew missing results!", false );

					if ( messageOnResult )
					{
						// A reply without "result" reports the fixed text "No results found." to
						// the registered failure method.
						messageOnResult.SendMessage( failMessage, "No results found." );
					}
				}
			}
			else
			{
				MyUtils.LogError( "get_specific_crew error: " + errorMsg, false );

				if ( messageOnResult )
				{
					messageOnResult.SendMessage( failMessage, errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "get_specific_crew error: " + www.error, false );
			if ( messageOnResult )
			{
				messageOnResult.SendMessage( failMessage, www.error );
			}
		}
	}
		

	//-----------------------------------------------
	//  GetAttackableCrews
	//-----------------------------------------------
	public void GetAttackableCrews( int numToGet, int minElo, int maxElo, int minSize )
	{
		MyUtils.Log( "Searching for crews to attack... num = " + numToGet + " minElo = " + minElo + " maxElo = " + maxElo + " minSize = " + minSize, false );
	
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "get_attackable_crews" );
		json.AddField( "num", numToGet );
		json.AddField( "session", ServerManager.instance.session );
		// This command names the player with "user_name" rather than "name".
		json.AddField( "user_name", ServerManager.instance.player_name );
		// The Elo range and minimum size are sent as the filter values for the attack list.
		json.AddField( "min_elo", minElo );
		json.AddField( "max_elo", maxElo );
		json.AddField( "min_size", minSize );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetAttackableCrewsRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetAttackableCrewsRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetAttackableCrewsRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "get_attackable_crews got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					JSONObject crews = result.GetField("crews");
					if ( crews )
					{
						List<CrewData> crewList = new List<CrewData>();

						foreach ( JSONObject crew in crews.list )
						{
							CrewData thisCrew = Instantiate( crewDataPrefab ) as CrewData;

							thisCrew.crew_name = crew.GetField("name").str;
							// Attackable-crew replies key the id as "id", while get_crews uses
							// "crew_id".
							thisCrew.crew_id = ( int )crew.GetField("id").i;
							thisCrew.size = ( int )crew.GetField("size").i;
							thisCrew.max_size = ( int )crew.GetField("max_size").i;
							thisCrew.elo = ( int )crew.GetField("elo").i;
							
							crewList.Add( thisCrew );
						}
						if ( CrewBattles.instance )
						{
							// The crew list goes to CrewBattles rather than CrewSceneManager.
							CrewBattles.instance.GetAttackableCrewsSuccess( crewList );
						}
					}
					else
					{
						MyUtils.Log( "Empty get_attackable_crews response!", false );
						if ( CrewBattles.instance )
						{
							// A missing "result" and a missing "crews" both report the same fixed
							// message.
							CrewBattles.instance.GetAttackableCrewsFailure( "Unable to find any crews to attack." );
						}
					}
				}
				else
				{
					MyUtils.Log( "Empty get_attackable_crews response!", false );
					if ( CrewBattles.instance )
					{
						CrewBattles.instance.GetAttackableCrewsFailure( "Unable to find any crews to attack." );
					}
				}
			}
			else
			{
				MyUtils.LogError( "get_attackable_crews error: " + errorMsg, false );
				if ( CrewBattles.instance )
				{
					CrewBattles.instance.GetAttackableCrewsFailure( errorMsg );
				}
			}
		}
		else
		{
			MyUtils.LogError( "get_attackable_crews error: " + www.error, false );
			if ( CrewBattles.instance )
			{
				CrewBattles.instance.GetAttackableCrewsFailure( www.error );
			}
		}
	}
	
	
	//-----------------------------------------------
	//  ChallengeCrew
	//-----------------------------------------------
	public void ChallengeCrew( string crewName )
	{
		MyUtils.Log( "Challenging crew " + crewName, false );
	
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "challenge_crew" );
		// The target crew is named, and the challenger is identified by session and user_name.
		json.AddField( "crew_name", crewName );	
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "user_name", ServerManager.instance.player_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForChallengeCrewRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForChallengeCrewRequest
	//-----------------------------------------------
	protected IEnumerator WaitForChallengeCrewRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "challenge_crew request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				if ( CrewBattles.instance )
				{
					// A successful challenge carries no data, so CrewBattles receives only the
					// notice.
					CrewBattles.instance.AttackCrewSuccess( );
				}
			}
			else
			{
				if ( CrewBattles.instance )
				{
					// Failures are passed to the UI and then logged as ordinary log lines, not as
					// errors.
					CrewBattles.instance.AttackCrewFailure( errorMsg );
				}
				MyUtils.Log( "Challenge crew failed - error = " + errorMsg, false );
			}
		}
		else
		{
			if ( CrewBattles.instance )
			{
				CrewBattles.instance.AttackCrewFailure( www.error );
			}
			MyUtils.Log( "Challenge crew failed - error = " + www.error, false );
		}
	}
		
	
	//-----------------------------------------------
	//  ReportBattleResults
	//-----------------------------------------------
	public void ReportBattleResults( bool won, bool offensive )
	{
		MyUtils.Log( "Reporting results - won = " + won + " offensive = " + offensive, false );
	
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "crew_report" );

		// Both flags are sent as 1 or 0, so a won offensive battle sends won 1 and offensive 1.
		if ( won )
		{
			json.AddField( "won", 1 );
		}
		else
		{
			json.AddField( "won", 0 );
		}

		// offensive 1 marks a battle this crew started, and 0 marks one where it defended.
		if ( offensive )
		{
			json.AddField( "offensive", 1 );
		}
		else
		{
			json.AddField( "offensive", 0 );
		}

		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "user_name", ServerManager.instance.player_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForReportBattleResults( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForReportBattleResults
	//-----------------------------------------------
	protected IEnumerator WaitForReportBattleResults( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "report battle results request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			// The report's outcome is only logged, and no caller or UI is told whether it was
			// recorded.
			if ( errorMsg == "null" )
			{
			}
			else
			{
				MyUtils.Log( "ReportBattleResults failed - error = " + errorMsg, false );
			}
		}
		else
		{
			MyUtils.Log( "ReportBattleResults failed - error = " + www.error, false );
		}
	}
	
	
	//-----------------------------------------------
	//  GetOpponent
	//-----------------------------------------------
	public void GetOpponent( string user_name )
	{
		MyUtils.Log( "getting opponent " + user_name, false );
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		// GetPlayerInfo sends this same crew_info command, and the two differ only in which
		// coroutine handles the reply.
		json.AddField( "cmd", "crew_info" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		json.AddField( "user_name", user_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetOpponentRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetOpponentRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetOpponentRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		// The reply is handled only when the download succeeded and CrewSceneManager.instance
		// exists. Otherwise the coroutine ends without any callback or log.
		if ( www.error == null && CrewSceneManager.instance )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_info request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					// The player record is turned into a MissionData opponent, including deck and
					// hero.
					MissionData mission = ParseCrewInfoResult( result );
					
					if(ChooseCrewOpponent.instance)
					{
						// The opponent goes to ChooseCrewOpponent only if that dialog exists, even
						// though the gate above checked CrewSceneManager.
						ChooseCrewOpponent.instance.AddOpponent(mission);
					}

				}
				else
				{
					// The error check passed here, so the logged error text is the word null.
					MyUtils.Log( "get player info error = " + errorMsg, false );
				}
			}
			else
			{
				MyUtils.Log( "get player info error = " + errorMsg, false );
			}
		}
	}
	
	
	
	//-----------------------------------------------
	//  WaitForMailResponse
	//-----------------------------------------------
	protected IEnumerator WaitForMailResponse( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		if ( www.error == null )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "mail_crew got request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
			}
			else
			{
				// Server-side mail errors are logged as warnings, while network failures are
				// logged as errors.
				MyUtils.LogWarning( "mail_crew error: " + errorMsg, false );
			}
		}
		else
		{
			MyUtils.LogError( "mail_crew error: " + www.error, false );
		}
	}
	//-----------------------------------------------
	//  Mail
	//-----------------------------------------------
	public void Mail(string crew_to, string title, string msg, string type, bool allowSelf)
	{
		MyUtils.Log("Send mail to crew", false);
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		json.AddField( "cmd", "mail_crew" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		json.AddField( "crew_to", crew_to );
		json.AddField( "title", title );
		json.AddField( "msg", msg );
		json.AddField( "type", type );
		// The mail carries no items, sent as an empty string.
		json.AddField( "items", string.Empty );
		// allow_self is sent as 1 or 0.
		json.AddField( "allow_self", allowSelf?1:0 );

		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForMailResponse( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
		



	//---------------------------------
	// ParseCrewInfoResult
	//---------------------------------
	MissionData ParseCrewInfoResult( JSONObject result )
	{
		// One MissionData clone is made per call. The hero created below becomes its child.
		MissionData newMission = Instantiate( missionDataPrefab ) as MissionData;
		
		// The name is read through ToString and Trim, so the surrounding quotes of a JSON string
		// are removed.
		newMission.opponentName = result.GetField( "name" ).ToString( )
					.Trim( new char[]{ '"' } );

		// With no "alias" field, the display name falls back to the account name, so both fields
		// hold the same text.
		if ( result.HasField( "alias" ) )
		{
			newMission.opponentDisplayName = result.GetField( "alias" ).ToString( )
					.Trim( new char[]{ '"' } );
		}
		else
		{
			newMission.opponentDisplayName = newMission.opponentName;
		}

		newMission.eloScore = ( int )result.GetField( "elo" ).i;
		
		// The "deck" field is read without checking that it exists. Each part inside it is
		// optional.
		JSONObject deck = result.GetField( "deck" );
		// The cards list is replaced only when "cards" is present. Otherwise the clone keeps
		// whatever list the prefab holds.
		if ( deck.HasField( "cards" ) )
		{
			JSONObject cardArray = deck.GetField( "cards" );
			
			// The clone gets a new empty list, so cards from the prefab are not carried over.
			newMission.cards = new List<CardData>();
			foreach ( JSONObject card in cardArray.list )
			{
				string thisCard = card.GetField( "name" ).ToString( )
					.Trim( new char[]{ '"' } );
				// Each card name is resolved through Factory.GetCardData, in array order, and
				// whatever that returns is added as-is.
				newMission.cards.Add( Factory.GetCardData( thisCard ) );
			}
		}
		
		// Each equipment slot is filled only if its key is present, and each name is looked up
		// through EquipmentManager.
		if ( deck.HasField( "eq1" ) )
		{
			string equipment = deck.GetField( "eq1" ).ToString( )
					.Trim( new char[]{ '"' });
			newMission.eq1 = EquipmentManager.instance.GetData( equipment );
		}
		if ( deck.HasField( "eq2" ) )
		{
			string equipment2 = deck.GetField( "eq2" ).ToString( )
					.Trim( new char[]{ '"' } );
			newMission.eq2 = EquipmentManager.instance.GetData( equipment2 );
		}
		if ( deck.HasField( "hero" ) )
		{
			// The hero's name and level are both read from the nested "hero" object.
			JSONObject heroObject = deck.GetField( "hero" );
			
			// MakeHero returns a HeroData whose transform is re-parented below, so the hero is a
			// scene object.
			HeroData hero = HeroManager.instance.MakeHero( heroObject.GetField( "name" ).str );
			
			// Re-parenting under the mission's transform puts the hero object in the mission's
			// hierarchy.
			hero.transform.SetParent( newMission.transform );
			
			newMission.opponentLevel = ( int )heroObject.GetField( "level" ).i;
			newMission.opponentHero = hero;
			// The same level is stored on both the mission and the hero before ConfigureSpecials
			// runs.
			hero.level = newMission.opponentLevel;
			
			// ConfigureSpecials is called only after the hero's level has been set.
			hero.ConfigureSpecials( );
		}
		
		return newMission;
	}
	
	
	//---------------------------------
	// GetPlayerInfo
	//---------------------------------
	public void GetPlayerInfo( string user_name )
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT );
		MyUtils.Log( "getting player info for " + user_name, false );
		// Uses the same crew_info command as GetOpponent, but the reply goes to CrewSceneManager
		// together with the player's crew privilege.
		json.AddField( "cmd", "crew_info" );
		json.AddField( "session", ServerManager.instance.session );
		json.AddField( "name", ServerManager.instance.player_name );
		json.AddField( "user_name", user_name );
		
		if ( @global.showServerResponses == true )
		{
			MyUtils.Log( "Submitted to server: " + json.ToString(), true );
		}
		
		StartCoroutine( WaitForGetPlayerInfoRequest( ServerManager.instance.DoJSONRequestOverHTTP( json ) ) );
	}
	
	
	//-----------------------------------------------
	//  WaitForGetPlayerInfoRequest
	//-----------------------------------------------
	protected IEnumerator WaitForGetPlayerInfoRequest( WWW www )
	{
		// Wait until the request returns.
		yield return www;

		// As in the opponent handler, the reply is parsed only if CrewSceneManager exists. If it
		// doesn't, the else branch runs, and its own check means no callback is made.
		if ( www.error == null && CrewSceneManager.instance )
		{
			if ( @global.showServerResponses == true )
			{
				MyUtils.Log( "crew_info request answered: " + www.text, true );
			}		
			
			JSONObject json = new JSONObject( www.text ) ;
			string errorMsg = json.GetField("error").ToString().Trim( new char[]{ '"' } );
			
			if ( errorMsg == "null" )
			{
				JSONObject result = json.GetField( "result" );
				if ( result )
				{
					MissionData mission = ParseCrewInfoResult( result );
					// The privilege is read through ToString and Trim, so both 2 and "2" (in
					// quotes) parse to 2. A missing or non-numeric value makes int.Parse throw
					// before the success callback.
					string privStr = result.GetField( "crew_priv" ).ToString( )
						.Trim( new char[]{ '"'} );
					// The parsed integer is cast straight to CrewMember.privledges, and any int
					// value is accepted by the cast.
					int priv = int.Parse( privStr );
					
					if ( CrewSceneManager.instance )
					{
						// The scene manager receives both the parsed opponent data and the
						// player's crew privilege.
						CrewSceneManager.instance.GetPlayerInfoSuccess( mission, ( CrewMember.privledges )priv );
					}
				}
				else
				{
					MyUtils.Log( "get player info error = " + errorMsg, false );
					if ( CrewSceneManager.instance )
					{
						CrewSceneManager.instance.GetPlayerInfoFailed( "Unable to find player" );
					}
				}
			}
			else
			{
				MyUtils.Log( "get player info error = " + errorMsg, false );
				if ( CrewSceneManager.instance )
				{
					CrewSceneManager.instance.GetPlayerInfoFailed( errorMsg );
				}
			}
		}
		else
		{
			// Network errors reach the scene manager only if it exists.
			if ( CrewSceneManager.instance )
			{
				CrewSceneManager.instance.GetPlayerInfoFailed( www.error );
			}
		}
	}
}
