/*
 * Holds fixed category identifiers and names, plus a lookup table from category Guid to display
 * name. Only the Agent Policies category has its own named fields; every other category appears
 * solely as an entry in the table.
 */
using System;
using System.Collections.Immutable;

namespace Zendedex.Agent.Util
{
    public static class UtilConstants
    {
        /// <summary>
        /// Category Id for Agent Policies.
        /// </summary>
        public static readonly Guid AgentPoliciesCategoryId = new Guid("84296579-224E-4919-BA98-ABF3F3616AF9");

        /// <summary>
        /// Category name for Agent Policies.
        /// </summary>
        public static readonly string AgentPoliciesCategoryName = "Agent Policies";

        /// <summary>
        /// Static fields initialize in textual order, so this must stay below the two Agent
        /// Policies fields; otherwise it would capture Guid.Empty and null. A repeated Guid key
        /// makes Dictionary.Add throw, which fails the class's type initialization.
        /// </summary>
        public static readonly IImmutableDictionary<Guid, string> Categories =
            new System.Collections.Generic.Dictionary<Guid, string>
            {
                {AgentPoliciesCategoryId, AgentPoliciesCategoryName},
                {new Guid("B78345F7-E743-404B-AB73-C25B8D410FEE"), "Agent Commands"},
                {new Guid("5608FB04-77FB-4EB0-94FD-FFD80B6509BE"), "Provisioned Resources"},
                {new Guid("78C51630-25B6-4222-9C4D-3441A98FC3FC"), "File Filters"},
                {new Guid("BFB235FE-E98C-4295-8DBD-089DB971947B"), "Application Actions"},
                {new Guid("2246226C-75B5-4AC7-BF84-DC98415D20BF"), "Agent Gauges"},
                {new Guid("65D5A50A-FD4F-4D61-8213-1A6C544397BA"), "Windows Group Policies"},
                {new Guid("C9DC04EA-A471-4A5F-94DD-266E4B481C67"), "Windows Group Policy Settings"},
                {new Guid("0886DD00-5085-4E79-BA9B-3BB791C14856"), "Scap Entities"}
            }.ToImmutableDictionary();
    }
}
