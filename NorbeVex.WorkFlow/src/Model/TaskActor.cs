/*
 * Implements ITaskActor as a data contract whose only data member is UserId, the acting user's
 * identifier.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract()]
    public class TaskActor : ITaskActor
    {
        [DataMember]
        public string UserId { get; set; }



        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            throw new NotImplementedException();
        }
    }
}
