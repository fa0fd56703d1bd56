/*
 * Represents a carrier by id and name, with an access token that can change. UpdateToken swaps the
 * token and raises TokenUpdated so subscribers see the change. ToString wraps the
 * StringifyIncluded attributes in parentheses, so Token is left out.
 */
using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Model.Nodes
{
    public class Carrier
    {
        public Carrier(string id, string name)
        {
            Id = id;
            Name = name;
        }
        
        public Carrier(string id, string name, string token)
        {
            Id = id;
            Name = name;
            Token = token;
        }

        [StringifyIncluded]
        public string Id { get; }
        public string Token { get; private set; }

        [StringifyIncluded]
        public string Name { get; }

        /// <summary>
        /// Whitespace-only tokens count as absent, so a token of " " gives false.
        /// </summary>
        public bool AccessTokenExists => !string.IsNullOrWhiteSpace(Token);
        public event EventHandler TokenUpdated;

        public void UpdateToken(string token)
        {
            Token = token;
            // Raised after the assignment, so handlers read the new Token; it fires even when the
            // value is unchanged.
            TokenUpdated?.Invoke(this, EventArgs.Empty);
        }
        
        public override string ToString()
        {
            var attributes = this.AttributesToString();
            return "(" + attributes + ")";
        }
    }
}
