/*
 * Holds one entry of the version list that the background checker deserializes from JSON, matched
 * to these properties by name.
 */
using System;

namespace Renlezo.Util
{
  public  class VersionDescription
    {
        public string Product { get; set; }

        public string VersionNumber { get; set; }


        public DateTime ReleaseDateUtc { get; set; }

        public string ReleaseNotes { get; set; }

        public string Url { get; set; }
    }
}
