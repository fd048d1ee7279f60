/*
 * Saves workflow tracking records singly or in bulk and reads them back filtered by status and
 * tracking id, capped by maxCount.
 */
using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.DAL
{
    public interface IWFTrakingDAL
    {
        void SaveWFTracking(WFTrack wfTrack);
        void SaveWFTracking(List<WFTrack> wfTracList);
        List<WFTrack> GetWFTrackDetails(WFTrackingStatus[] status, int maxCount, string trackingId);
    }
}
