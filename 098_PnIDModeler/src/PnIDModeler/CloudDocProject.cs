/*
 * Plain data holders for a cloud hub, a cloud project and a plant project record, each made of
 * get/set string properties. The two project types also compute a short Id from a longer stored
 * identifier. CloudDocA360Project decodes A360ProjectId as URL-safe base64 and keeps the text
 * after the first '#'. CloudDocProjectInfo keeps the text after the first '.' of PlantProjectId.
 * Both return the stored value unchanged when the marker is missing.
 */
using System;
using System.Linq;
using System.Text;

namespace PnIDModeler
{
    public class CloudDocA360Hub : DocA360Hub
    {
        string _A360HubId;
        string _Name;
        string _Edition;

        public CloudDocA360Hub()
        {
        }

        public string A360HubId
        {
            get { return _A360HubId; }
            set { _A360HubId = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Edition
        {
            get { return _Edition; }
            set { _Edition = value; }
        }
    }
    public class CloudDocA360Project : DocA360Project
    {
        string _A360ProjectId;
        string _Name;
        string _RootFolderUrn;
        string _HubId;
        string _HubName;
        string _HubEdition;

        public CloudDocA360Project()
        {
        }

        public string Region { get; set; }
        /// <summary>
        /// Recomputed on every read and never stored, so changing A360ProjectId changes Id.
        /// </summary>
        public string Id { get { return ExtractProjectId(A360ProjectId); }  }

        public string A360ProjectId
        {
            get { return _A360ProjectId; }
            set { _A360ProjectId = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string RootFolderUrn
        {
            get { return _RootFolderUrn; }
            set { _RootFolderUrn = value; }
        }

        public string HubId
        {
            get { return _HubId; }
            set { _HubId = value; }
        }
        public string HubName
        {
            get { return _HubName; }
            set { _HubName = value; }
        }
        public string HubEdition
        {
            get { return _HubEdition; }
            set { _HubEdition = value; }

        }

        /// <summary>
        /// Base64 encodes a string.
        /// </summary>
        /// <param name="plainText">The raw text to encode.</param>
        static public string Base64Encode(string plainText)
        {
            // A null plainText makes GetBytes throw ArgumentNullException. The output uses the
            // standard '+' and '/' alphabet with padding.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Base64 decodes a string.
        /// </summary>
        /// <param name="base64EncodedData">The encoded string.</param>
        static public bool TryBase64Decode(string base64EncodedData, out string str)
        {
            str = string.Empty;
            try
            {
                string s = base64EncodedData;
                // Maps the URL-safe characters '-' and '_' back to the standard base64 alphabet so
                // that Convert.FromBase64String accepts them.
                s = s.Replace('-', '+');
                s = s.Replace('_', '/');
                // Restores stripped padding. A length of 6 leaves a remainder of 2, so '==' is
                // added to reach 8, and a remainder of 3 gets '='. A remainder of 1 cannot be
                // valid, so the decode throws and the method returns false.
                switch (s.Length % 4)
                {
                    case 2:
                        s += "==";
                        break;
                    case 3:
                        s += "=";
                        break;
                }
                var base64EncodedBytes = System.Convert.FromBase64String(s);
                str = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch
            {
                // Any failure, including a null input, returns false with str left empty.
                return false;
            }
            return true;
        }

        static public string ExtractProjectId(string encoded)
        {
            string plainText = string.Empty;
            string extracted = encoded;
            
            // For example, decoded text 'hub#42' yields '42'. If decoding fails or no '#' appears,
            // the encoded input is returned as it is.
            if (TryBase64Decode(encoded,out plainText) && plainText.Contains("#"))
            {
                extracted = plainText.Substring(plainText.IndexOf("#") + 1);
            }

            return extracted;
        }
    }

    public class CloudDocProjectInfo: DocProjectInfo
    {
        string _Name;
        string _HostProjectId;
        string _PlantProjectId;
        string _RootFolderUrn;

        public CloudDocProjectInfo()
        {
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string HostProjectId
        {
            get { return _HostProjectId; }
            set { _HostProjectId = value; }
        }

        /// <summary>
        /// Recomputed from PlantProjectId on every read.
        /// </summary>
        public string Id { get { return ExtractPlantProjectId(PlantProjectId); }  }

        public string PlantProjectId
        {
            get { return _PlantProjectId; }
            set { _PlantProjectId = value; }
        }

        public string RootFolderUrn
        {
            get { return _RootFolderUrn; }
            set { _RootFolderUrn = value; }
        }
        
        /// <summary>
        /// Keeps the text after the first '.', so 'a.b.c' gives 'b.c'; without a dot the input is
        /// returned. A null argument throws NullReferenceException from Contains.
        /// </summary>
        static public string ExtractPlantProjectId(string plantPrjId)
        {
            string id = plantPrjId;
            if (plantPrjId.Contains("."))
            {
                id = plantPrjId.Substring(plantPrjId.IndexOf(".") + 1);
            }
            return id;
        }
    }
}
