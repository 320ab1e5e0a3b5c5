/*
 * Represents a game with its packs, rules, artwork and date range as an XML-serializable object
 * built from a GameResponse. The constructor copies the response field by field, converts packs
 * and rules through their own casts, and then passes the response on to the inherited
 * ConvertToData. Packs are looked up by packId. They are pruned in two steps: each is flagged with
 * ReadyForDeletion, then RemoveItemsReadyForDeletion drops them and recurses into the remaining
 * packs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Games;
using UnityEngine;

namespace Valtelor
{
    /// <summary>
    /// This serializable class represents a game object
    /// </summary>
    [Serializable]
    public class DefaultGame : ResponseConverter<GameResponse>, IDeletable
    {
        #region Serializable Fields

        [XmlElement("gameId", Type = typeof(int))]
        public int gameId;

        [XmlElement("icon", Type = typeof(AssetData))]
        public AssetData icon;

        [XmlElement("image", Type = typeof(AssetData))]
        public AssetData image;

        [XmlElement("updatedDate", Type = typeof(long))]
        public long updatedDate;

        [XmlElement("startDate", Type = typeof(long))]
        public long startDate;

        [XmlElement("endDate", Type = typeof(long))]
        public long endDate;

        [XmlArrayItem(typeof(DefaultGamePack))]
        [XmlArray("packs")]
        public List<DefaultGamePack> packs = new List<DefaultGamePack>();

        [XmlElement("authorOverride", Type = typeof(string))]
        public string authorOverride
            = string.Empty; // This is used if a developer wishes to display a name other than those associated with their account.

        /// <summary>
        /// Stored as text for XML; the SequenceType property parses it.
        /// </summary>
        [XmlElement("sequenceType", Type = typeof(string))]
        public string sequenceType = string.Empty;

        [XmlArray("rules")]
        public List<RulesData> rules = new List<RulesData>();

        #endregion Serializable Fields

        [System.Xml.Serialization.XmlIgnore]
        public SequenceType SequenceType
        {
            // Parsing ignores case. The empty default, or a name matching no SequenceType member,
            // makes Enum.Parse throw, so read this only after a valid value has been set.
            get
            {
                return (SequenceType)System.Enum.Parse( typeof(SequenceType), this.sequenceType, true );
            }
            set
            {
                this.sequenceType = value.ToString();
            }
        }

        public DefaultGame()
        {
        }

        public DefaultGame(GameResponse game)
        {
            // A null response keeps the defaults: empty pack and rule lists, an empty
            // authorOverride and sequenceType, and zero ids and dates. ConvertToData is not called
            // in that case.
            if (game == null) return;

            this.title = game.title;
            this.description = game.description;
            this.gameId = game.gameId;

            // Packs and rules are read only when both the list wrapper and its items exist;
            // otherwise the lists stay empty.
            if (game.packs != null && game.packs.items != null)
            {
                foreach (PackResponse pack in game.packs.items)
                {
                    this.packs.Add((DefaultGamePack)pack);
                }
            }

            if (game.rules != null && game.rules.items != null)
            {
                foreach (RuleResponse rule in game.rules.items)
                {
                    this.rules.Add((RulesData)rule);
                }
            }

            // hasMoreResults is taken from the pack list wrapper whenever it exists, even if its
            // items are null.
            if (game.packs != null)
            {
                this.hasMoreResults = game.packs.hasMoreResults;
            }
            this.authorOverride = game.authorOverride;
            this.icon = (AssetData)game.icon;
            this.image = (AssetData)game.image;
            this.sequenceType = game.sequenceType;
            this.updatedDate = game.updatedDate;
            this.startDate = game.startDate;
            this.endDate = game.endDate;

            // Runs last, after every field here has been set from the response.
            this.ConvertToData(game);
        }

        /// <summary>
        /// Get the pack with the matching packId
        /// </summary>
        /// <param name="packId">int: pack id</param>
        /// <returns>DefaultGamePack: found pack or null</returns>
        public DefaultGamePack getPackById(int packId)
        {
            // Stops at the first match, so if packIds repeat, the earlier pack in the list wins.
            DefaultGamePack foundPack = null;
            foreach (var pack in this.packs)
            {
                if (pack.packId == packId)
                {
                    foundPack = pack;
                    break;
                }
            }

            return foundPack;
        }

        public void RemoveItemsReadyForDeletion()
        {
            // Flagged packs are dropped first and logged by title; only the packs that remain then
            // prune their own contents.
            packs.RemoveAll(obj =>
            {
                if (obj.ReadyForDeletion)
                {
                    Debug.Log(String.Format("Pack: {0} has been deleted!", obj.title));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            );

            foreach (DefaultGamePack pack in packs)
            {
                pack.RemoveItemsReadyForDeletion();
            }
        }

        [XmlElement("readyForDeletion", Type = typeof(bool))]
        public bool readyForDeletion = false;
        [System.Xml.Serialization.XmlIgnore]
        public bool ReadyForDeletion
        {
            get
            {
                return readyForDeletion;
            }
            set
            {
                // Only a change to true is logged.
                if (value)
                {

                    Debug.Log(String.Format("Game: {0} is scheduled for deletion", this.title));
                }
                readyForDeletion = value;
            }
        }

        /// <summary>
        /// Delegates to the constructor, so a null response gives an empty game rather than null.
        /// </summary>
        public static explicit operator DefaultGame(GameResponse game)
        {
            return new DefaultGame(game);
        }
    }
}
