/*
 * Builds a POST for connection groups, optionally for another account given by id or email.
 * Profile filters collected with AddFilter are joined into the responseFilters field in
 * PrepareRequest, just before the base prepares the request.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft;
using Newtonsoft.Json;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Connections;
using UnityEngine;

namespace Valtelor {
	public class GetGroupsRequest : APIRequest {

		#region Constructors
		
		public GetGroupsRequest() : this(0L) {}
		public GetGroupsRequest(long accountId) : base(RequestType.None) {
			ConnectionAccountId = accountId;
		}
		
		#endregion

		#region Properties

		[FieldData("connectionAccountEmail"), Optional, DefaultValue(""), IgnoreOnValues(null, "")]
		public string ConnectionAccountEmail { get; set; }
		
		/// <summary>
		/// 0 means no account id and is the value listed in IgnoreOnValues; the parameterless
		/// constructor passes it.
		/// </summary>
		[FieldData("connectionAccountId"), Optional, DefaultValue(0L), IgnoreOnValues(0L)]
		public long ConnectionAccountId { get; set; }

        [FieldData("responseFilters"), Optional, DefaultValue(""), IgnoreOnValues(null, "")]
        public string ResponseFilters { get; set; }
        private List<string> FilterList = new List<string>();
		#endregion

		#region Public Methods

		public override void Initialize() {
			base.Initialize();
            API = string.Format("/api/{0}/consumer/connection/group/get", APIRequest.API_VERSION);
			RequiresValidIdentifier = true;
			IsPost = true;
		}

        /// <summary>
        /// Runs the join and then base.PrepareRequest, so the joined string is in place before the
        /// base prepares the request. For example, two AddFilter calls with filters A and B give
        /// "A,B". With an empty list, ResponseFilters is left as it was, so a value set on it
        /// directly survives.
        /// </summary>
        public override void PrepareRequest()
        {
            if (FilterList.Count > 0)
            {
                ResponseFilters = String.Join(",", FilterList.ToArray());
            }
            base.PrepareRequest();
        }

        /// <summary>
        /// Stores the enum name; List.Add keeps duplicates, so adding the same filter twice puts it
        /// in the joined string twice.
        /// </summary>
        public void AddFilter(ProfileFilters filter)
        {
            FilterList.Add(filter.ToString()); 
        }

		#endregion

	}
}
