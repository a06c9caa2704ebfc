/*
 * Fills a mail record from a server JSON object, keeping each field as text with surrounding
 * double quotes trimmed.
 */
using UnityEngine;

public class Mail : MonoBehaviour
{
	public string id;
	public string user_to;
	public string user_from;
	public string send_date;
	public string open_date;
	public string title;
	public string message;
	public string items;
	public string user_from_alias;
	public bool opened;
	public string type = string.Empty;

	public void Parse( JSONObject json )
	{
		id = json.GetField("id").ToString().Trim(new char[]{'"'});
		user_to = json.GetField("user_to").ToString().Trim(new char[]{'"'});
		user_from = json.GetField("user_from").ToString().Trim(new char[]{'"'});
		send_date = json.GetField("send_date").ToString().Trim(new char[]{'"'});
		open_date = json.GetField("open_date").ToString().Trim(new char[]{'"'});
		// A mail with no type field keeps the string.Empty default.
		if( json.HasField( "type" ) )
		{
			type = json.GetField("type").ToString().Trim(new char[]{'"'});
		}

		// Only an open_date whose text is exactly null marks the mail unopened; any other value,
		// an empty one included, marks it opened.
		if( open_date == "null" )
		{
			opened = false;
		}
		else
		{
			opened = true;
		}

		title = json.GetField("title").ToString().Trim(new char[]{'"'});
		message = json.GetField("msg").ToString().Trim(new char[]{'"'});
		items = json.GetField("items").ToString().Trim(new char[]{'"'});

		// The sender alias falls back to user_from both for a JSON null and for the literal text
		// null.
		if( json.GetField("user_from_alias").IsNull )
			user_from_alias = user_from;
		else
		{
			user_from_alias = json.GetField("user_from_alias").ToString().Trim(new char[]{'"'});
		}

		if( user_from_alias == "null" )
			user_from_alias = user_from;
	}
}
