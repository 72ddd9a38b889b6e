/*
 * Reply listing company ids not yet bound; the list is null unless set.
 */
using System;
using System.Collections.Generic;

namespace CalvoRix
{
    [Serializable]
    public class GHNotBindPlatformsResponse
    {
        public List<string> unbindCompanyIds;
    }
}
