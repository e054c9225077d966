/*
 * Request packets for the request-job list: reading it, renewing it, starting, cancelling and
 * clearing one job by ID, and sending a batch of updates. Each constructor sets the endpoint and
 * writes its arguments as strings into param. Parse deserializes the reply with Newtonsoft into
 * the typed response field, which stays null until Parse runs. HandleResponse ends at once, so the
 * caller must read response itself.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections;

public class PktRequestJobList : APIRequest
{
	public JsonRequestJobList response;

	public PktRequestJobList()
	{
		this.uri = "/requestjob/list";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRequestJobList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRequestJobListRenew : APIRequest
{
	/// <summary>
	/// Renew replies in the same JsonRequestJobList shape as /requestjob/list, so one handler can
	/// serve both replies.
	/// </summary>
	public JsonRequestJobList response;

	public PktRequestJobListRenew()
	{
		this.uri = "/requestjob/renew";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRequestJobList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRequestJobStart : APIRequest
{
	/// <summary>
	/// Start and cancel also reply with the full job list shape, not a single job.
	/// </summary>
	public JsonRequestJobList response;

	public PktRequestJobStart(string ID)
	{
		this.uri = "/requestjob/start";
		this.param["ID"] = ID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRequestJobList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRequestJobCancel : APIRequest
{
	public JsonRequestJobList response;

	public PktRequestJobCancel(string ID)
	{
		this.uri = "/requestjob/cancel";
		this.param["ID"] = ID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRequestJobList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRequestJobClear : APIRequest
{
	/// <summary>
	/// Clear is the only single-ID job packet with its own reply type; start and cancel reuse the
	/// list type.
	/// </summary>
	public JsonRequestJobClear response;

	public PktRequestJobClear(string ID)
	{
		this.uri = "/requestjob/clear";
		this.param["ID"] = ID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRequestJobClear>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRequestJobUpdate : APIRequest
{
	public JsonRequestJobUpdateReponse response;

	public PktRequestJobUpdate(List<JsonRequestJobUpdate> listUpdate)
	{
		this.uri = "/requestjob/update";
		// The whole list goes out as one JSON string under "Request". An empty list becomes "[]",
		// and a null list becomes "null".
		this.param["Request"] = JsonConvert.SerializeObject(listUpdate);
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRequestJobUpdateReponse>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
