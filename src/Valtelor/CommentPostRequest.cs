/*
 * Builds a POST to the versioned comment endpoint for an item given by type and id, with optional
 * comment text, an existing comment id and attached asset ids. Asset ids collect in a private list
 * through AddAssetIds. They are folded into the AssetIds string only when Validate runs, before
 * the base validation.
 */
using System.Collections.Generic;

namespace Valtelor
{
    public class CommentPostRequest : APIRequest
    {
        private List<string> AssetIdsList = new List<string>();

        public CommentPostRequest()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/comment", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }
        #region Request Fields

        [FieldData("notableType")]
        [Required]
        [FieldRequiresValidation(FlagObjectType.NOT_USED)]
        public FlagObjectType CommentableType { get; set; }

        [FieldData("notableId")]
        [Required]
        [FieldRequiresValidation(0)]
        public long CommentableId { get; set; }

        [FieldData("noteId")]
        [Optional]
        [IgnoreOnValues(0)]
        [DefaultValue(0)]
        public long CommentId { get; set; }

        [FieldData("comment")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string Comment { get; set; }

        [FieldData("assetIds")]
        [Optional]
        [IgnoreOnValues((string) null, "")]
        [DefaultValue("")]
        public string AssetIds { get; set; }
        #endregion

        public override bool Validate()
        {
            // Asset ids added after Validate reach AssetIds only if Validate runs again.
            AssetIds = ListToString(AssetIds, ref AssetIdsList);
            return base.Validate();
        }

        /// <summary>
        /// Long asset ids go through the same list helper that the other requests use for their int
        /// ids.
        /// </summary>
        public void AddAssetIds(params long[] assetIds)
        {
            AddParamsToList(ref AssetIdsList, assetIds);
        }
    }
}
