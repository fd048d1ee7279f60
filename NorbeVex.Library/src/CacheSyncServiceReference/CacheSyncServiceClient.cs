namespace NorbeVex.Library.CacheSyncServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CacheSyncServiceClient : System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>, NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService {
        
        private System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.BeginOperationDelegate onBeginRemoveDelegate;
        
        private System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.EndOperationDelegate onEndRemoveDelegate;
        
        private System.Threading.SendOrPostCallback onRemoveCompletedDelegate;
        
        private System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.BeginOperationDelegate onBeginUpdateDelegate;
        
        private System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.EndOperationDelegate onEndUpdateDelegate;
        
        private System.Threading.SendOrPostCallback onUpdateCompletedDelegate;
        
        public CacheSyncServiceClient() {
        }
        
        public CacheSyncServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CacheSyncServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CacheSyncServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CacheSyncServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> RemoveCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> UpdateCompleted;
        
        public void Remove(string key, string cacheManagerName) {
            base.Channel.Remove(key, cacheManagerName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemove(string key, string cacheManagerName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemove(key, cacheManagerName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndRemove(System.IAsyncResult result) {
            base.Channel.EndRemove(result);
        }
        
        private System.IAsyncResult OnBeginRemove(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string key = ((string)(inValues[0]));
            string cacheManagerName = ((string)(inValues[1]));
            return this.BeginRemove(key, cacheManagerName, callback, asyncState);
        }
        
        private object[] OnEndRemove(System.IAsyncResult result) {
            this.EndRemove(result);
            return null;
        }
        
        private void OnRemoveCompleted(object state) {
            if ((this.RemoveCompleted != null)) {
                System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.InvokeAsyncCompletedEventArgs)(state));
                this.RemoveCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RemoveAsync(string key, string cacheManagerName) {
            this.RemoveAsync(key, cacheManagerName, null);
        }
        
        public void RemoveAsync(string key, string cacheManagerName, object userState) {
            if ((this.onBeginRemoveDelegate == null)) {
                this.onBeginRemoveDelegate = new System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.BeginOperationDelegate(this.OnBeginRemove);
            }
            if ((this.onEndRemoveDelegate == null)) {
                this.onEndRemoveDelegate = new System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.EndOperationDelegate(this.OnEndRemove);
            }
            if ((this.onRemoveCompletedDelegate == null)) {
                this.onRemoveCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveDelegate, new object[] {
                        key,
                        cacheManagerName}, this.onEndRemoveDelegate, this.onRemoveCompletedDelegate, userState);
        }
        
        public void Update(string key, string xmlValue, string cacheManagerName) {
            base.Channel.Update(key, xmlValue, cacheManagerName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdate(string key, string xmlValue, string cacheManagerName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdate(key, xmlValue, cacheManagerName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndUpdate(System.IAsyncResult result) {
            base.Channel.EndUpdate(result);
        }
        
        private System.IAsyncResult OnBeginUpdate(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string key = ((string)(inValues[0]));
            string xmlValue = ((string)(inValues[1]));
            string cacheManagerName = ((string)(inValues[2]));
            return this.BeginUpdate(key, xmlValue, cacheManagerName, callback, asyncState);
        }
        
        private object[] OnEndUpdate(System.IAsyncResult result) {
            this.EndUpdate(result);
            return null;
        }
        
        private void OnUpdateCompleted(object state) {
            if ((this.UpdateCompleted != null)) {
                System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.InvokeAsyncCompletedEventArgs)(state));
                this.UpdateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateAsync(string key, string xmlValue, string cacheManagerName) {
            this.UpdateAsync(key, xmlValue, cacheManagerName, null);
        }
        
        public void UpdateAsync(string key, string xmlValue, string cacheManagerName, object userState) {
            if ((this.onBeginUpdateDelegate == null)) {
                this.onBeginUpdateDelegate = new System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.BeginOperationDelegate(this.OnBeginUpdate);
            }
            if ((this.onEndUpdateDelegate == null)) {
                this.onEndUpdateDelegate = new System.ServiceModel.ClientBase<NorbeVex.Library.CacheSyncServiceReference.ICacheSyncService>.EndOperationDelegate(this.OnEndUpdate);
            }
            if ((this.onUpdateCompletedDelegate == null)) {
                this.onUpdateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateDelegate, new object[] {
                        key,
                        xmlValue,
                        cacheManagerName}, this.onEndUpdateDelegate, this.onUpdateCompletedDelegate, userState);
        }
    }
}
