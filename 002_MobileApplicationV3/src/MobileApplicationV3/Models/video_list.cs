/*
 * Serializable wrapper holding a public list of Video items.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Videos
    {
        /// <summary>
        /// The empty constructor leaves VideoList null until assigned.
        /// </summary>
        public List<Video> VideoList;

        public Videos()
        {
        }
    }
}
