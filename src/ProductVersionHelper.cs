/*
 * Supplies product identity: a fixed name, build type and contact details from constants, plus
 * version strings built from the entry assembly's version. The combined name-and-version getters
 * first check IsDeveloperBuild, which is fixed at false. They then append a build-type suffix only
 * when IsReleaseBuild is false.
 */
using System;
using System.Reflection;

namespace Renlezo.Util
{

    public class ProductVersionHelper
    {
        private const string UNDEFINED_PRODUCT_NAME = "UNDEFINED";
        private const string DEVELOPER_BUILD_TYPE = "(Developer Build)";
        private const string RELEASE_BUILD_TYPE = "Release";
        private const string UNDEFINED_WEBSITE = "UNDEFINED";

        private const string PRODUCT_NAME = "BitFiles";
        private const string PRODUCT_BRANCH_NAME = "default";




        private const string BUILD_TYPE = "Release";



        private const string SHORT_VERSION_STRING = "1.3.3";
        private const string LONG_VERSION_STRING = "1.3.3.0";

        private const string PRODUCT_WEBSITE = "https://updates.example/";
        private const string PRODUCT_VERSIONS_URL = "https://updates.example/versions";
        private const string PRODUCT_EMAIL = "support@updates.example";

        /// <summary>
        /// Fixed at false, so the developer-build branches below never return.
        /// </summary>
        public static bool IsDeveloperBuild
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True when BUILD_TYPE is empty or matches "Release" in any letter case, so "release" also
        /// counts.
        /// </summary>
        public static bool IsReleaseBuild
        {
            get
            {
                return String.IsNullOrEmpty(BUILD_TYPE) || BUILD_TYPE.Equals(RELEASE_BUILD_TYPE, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static string Website
        {
            get
            {
                return PRODUCT_WEBSITE;
            }
        }

        public static string VersionJsonUrl
        {
            get
            {
                return PRODUCT_VERSIONS_URL;
            }
        }

        public static string Email
        {
            get
            {
                return PRODUCT_EMAIL;
            }
        }

        /// <summary>
        /// The name of the product.
        /// </summary>
        public static string Name
        {
            get
            {
                return PRODUCT_NAME;
            }
        }

        /// <summary>
        /// The name and the major and minor version of the product e.g. BinaryDeveloper 2.0
        /// </summary>
        public static string NameWithShortVersion
        {
            get
            {

                if (IsDeveloperBuild)
                {
                    return Name + " " + DEVELOPER_BUILD_TYPE;
                }
                var numbers = Assembly.GetEntryAssembly().GetName().Version;
                var result = Name + " " + numbers.Major + "." + numbers.Minor;
                if (!IsReleaseBuild)
                {
                    result += " " + RELEASE_BUILD_TYPE;
                }
                return result;
            }
        }

        public static string LongVersion
        {
            get
            {

                var numbers = Assembly.GetEntryAssembly().GetName().Version;
                return numbers.Major + "." + numbers.Minor + "." + numbers.Build;
            }
        }

        public static string ShortVersion
        {
            get
            {

                var numbers = Assembly.GetEntryAssembly().GetName().Version;
                return numbers.Major + "." + numbers.Minor;

            }
        }

        /// <summary>
        /// The name and the major, minor and build version of the product e.g. Developer 2.0.123
        /// </summary>
        public static string NameWithLongVersion
        {
            get
            {

                if (IsDeveloperBuild)
                {
                    return Name + " " + DEVELOPER_BUILD_TYPE;
                }

                var result = Name + " " + LongVersion;
                if (!IsReleaseBuild)
                {
                    result += " " + RELEASE_BUILD_TYPE;
                }
                return result;
            }
        }
    }
}
