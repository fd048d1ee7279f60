#pragma warning disable 1591

namespace NorbeVex.BusinessRules.UI.RuleServiceReference {
    using System.Windows;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RuleServiceClient : System.ServiceModel.ClientBase<IRuleService>, IRuleService {
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginCopyAllRulesFromParentDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndCopyAllRulesFromParentDelegate;
        
        private System.Threading.SendOrPostCallback onCopyAllRulesFromParentCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginCopyRulesetFromParentDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndCopyRulesetFromParentDelegate;
        
        private System.Threading.SendOrPostCallback onCopyRulesetFromParentCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginCreateRulesetDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndCreateRulesetDelegate;
        
        private System.Threading.SendOrPostCallback onCreateRulesetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginDeleteRulesetDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndDeleteRulesetDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteRulesetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginGetRulesetDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndGetRulesetDelegate;
        
        private System.Threading.SendOrPostCallback onGetRulesetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginGetVariablesListDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndGetVariablesListDelegate;
        
        private System.Threading.SendOrPostCallback onGetVariablesListCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginReLoadRulesDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndReLoadRulesDelegate;
        
        private System.Threading.SendOrPostCallback onReLoadRulesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginSaveRulesetDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndSaveRulesetDelegate;
        
        private System.Threading.SendOrPostCallback onSaveRulesetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public event System.EventHandler<CopyAllRulesFromParentCompletedEventArgs> CopyAllRulesFromParentCompleted;
        
        public event System.EventHandler<CopyRulesetFromParentCompletedEventArgs> CopyRulesetFromParentCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CreateRulesetCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteRulesetCompleted;
        
        public event System.EventHandler<GetRulesetCompletedEventArgs> GetRulesetCompleted;
        
        public event System.EventHandler<GetVariablesListCompletedEventArgs> GetVariablesListCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ReLoadRulesCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SaveRulesetCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        public RuleServiceClient() {
        }
        
        public RuleServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RuleServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RuleServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RuleServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpCo" +
                            "okieContainerBindingElement.");
                }
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginCopyAllRulesFromParent(string tenantId, string userId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCopyAllRulesFromParent(tenantId, userId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IRuleService.EndCopyAllRulesFromParent(System.IAsyncResult result) {
            return base.Channel.EndCopyAllRulesFromParent(result);
        }
        
        private System.IAsyncResult OnBeginCopyAllRulesFromParent(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string tenantId = ((string)(inValues[0]));
            string userId = ((string)(inValues[1]));
            return ((IRuleService)(this)).BeginCopyAllRulesFromParent(tenantId, userId, callback, asyncState);
        }
        
        private object[] OnEndCopyAllRulesFromParent(System.IAsyncResult result) {
            int retVal = ((IRuleService)(this)).EndCopyAllRulesFromParent(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCopyAllRulesFromParentCompleted(object state) {
            if ((this.CopyAllRulesFromParentCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.CopyAllRulesFromParentCompleted(this, new CopyAllRulesFromParentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CopyAllRulesFromParentAsync(string tenantId, string userId) {
            this.CopyAllRulesFromParentAsync(tenantId, userId, null);
        }
        
        public void CopyAllRulesFromParentAsync(string tenantId, string userId, object userState) {
            if ((this.onBeginCopyAllRulesFromParentDelegate == null)) {
                this.onBeginCopyAllRulesFromParentDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginCopyAllRulesFromParent);
            }
            if ((this.onEndCopyAllRulesFromParentDelegate == null)) {
                this.onEndCopyAllRulesFromParentDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndCopyAllRulesFromParent);
            }
            if ((this.onCopyAllRulesFromParentCompletedDelegate == null)) {
                this.onCopyAllRulesFromParentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCopyAllRulesFromParentCompleted);
            }
            base.InvokeAsync(this.onBeginCopyAllRulesFromParentDelegate, new object[] {
                        tenantId,
                        userId}, this.onEndCopyAllRulesFromParentDelegate, this.onCopyAllRulesFromParentCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginCopyRulesetFromParent(string ruleSetCode, string tenantId, string userId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCopyRulesetFromParent(ruleSetCode, tenantId, userId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IRuleService.EndCopyRulesetFromParent(System.IAsyncResult result) {
            return base.Channel.EndCopyRulesetFromParent(result);
        }
        
        private System.IAsyncResult OnBeginCopyRulesetFromParent(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string ruleSetCode = ((string)(inValues[0]));
            string tenantId = ((string)(inValues[1]));
            string userId = ((string)(inValues[2]));
            return ((IRuleService)(this)).BeginCopyRulesetFromParent(ruleSetCode, tenantId, userId, callback, asyncState);
        }
        
        private object[] OnEndCopyRulesetFromParent(System.IAsyncResult result) {
            bool retVal = ((IRuleService)(this)).EndCopyRulesetFromParent(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCopyRulesetFromParentCompleted(object state) {
            if ((this.CopyRulesetFromParentCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.CopyRulesetFromParentCompleted(this, new CopyRulesetFromParentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CopyRulesetFromParentAsync(string ruleSetCode, string tenantId, string userId) {
            this.CopyRulesetFromParentAsync(ruleSetCode, tenantId, userId, null);
        }
        
        public void CopyRulesetFromParentAsync(string ruleSetCode, string tenantId, string userId, object userState) {
            if ((this.onBeginCopyRulesetFromParentDelegate == null)) {
                this.onBeginCopyRulesetFromParentDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginCopyRulesetFromParent);
            }
            if ((this.onEndCopyRulesetFromParentDelegate == null)) {
                this.onEndCopyRulesetFromParentDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndCopyRulesetFromParent);
            }
            if ((this.onCopyRulesetFromParentCompletedDelegate == null)) {
                this.onCopyRulesetFromParentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCopyRulesetFromParentCompleted);
            }
            base.InvokeAsync(this.onBeginCopyRulesetFromParentDelegate, new object[] {
                        ruleSetCode,
                        tenantId,
                        userId}, this.onEndCopyRulesetFromParentDelegate, this.onCopyRulesetFromParentCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginCreateRuleset(string ruleName, string category, string tenantId, string userId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateRuleset(ruleName, category, tenantId, userId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IRuleService.EndCreateRuleset(System.IAsyncResult result) {
            base.Channel.EndCreateRuleset(result);
        }
        
        private System.IAsyncResult OnBeginCreateRuleset(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string ruleName = ((string)(inValues[0]));
            string category = ((string)(inValues[1]));
            string tenantId = ((string)(inValues[2]));
            string userId = ((string)(inValues[3]));
            return ((IRuleService)(this)).BeginCreateRuleset(ruleName, category, tenantId, userId, callback, asyncState);
        }
        
        private object[] OnEndCreateRuleset(System.IAsyncResult result) {
            ((IRuleService)(this)).EndCreateRuleset(result);
            return null;
        }
        
        private void OnCreateRulesetCompleted(object state) {
            if ((this.CreateRulesetCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.CreateRulesetCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateRulesetAsync(string ruleName, string category, string tenantId, string userId) {
            this.CreateRulesetAsync(ruleName, category, tenantId, userId, null);
        }
        
        public void CreateRulesetAsync(string ruleName, string category, string tenantId, string userId, object userState) {
            if ((this.onBeginCreateRulesetDelegate == null)) {
                this.onBeginCreateRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginCreateRuleset);
            }
            if ((this.onEndCreateRulesetDelegate == null)) {
                this.onEndCreateRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndCreateRuleset);
            }
            if ((this.onCreateRulesetCompletedDelegate == null)) {
                this.onCreateRulesetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateRulesetCompleted);
            }
            base.InvokeAsync(this.onBeginCreateRulesetDelegate, new object[] {
                        ruleName,
                        category,
                        tenantId,
                        userId}, this.onEndCreateRulesetDelegate, this.onCreateRulesetCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginDeleteRuleset(string ruleSetCode, string tenantId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteRuleset(ruleSetCode, tenantId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IRuleService.EndDeleteRuleset(System.IAsyncResult result) {
            base.Channel.EndDeleteRuleset(result);
        }
        
        private System.IAsyncResult OnBeginDeleteRuleset(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string ruleSetCode = ((string)(inValues[0]));
            string tenantId = ((string)(inValues[1]));
            return ((IRuleService)(this)).BeginDeleteRuleset(ruleSetCode, tenantId, callback, asyncState);
        }
        
        private object[] OnEndDeleteRuleset(System.IAsyncResult result) {
            ((IRuleService)(this)).EndDeleteRuleset(result);
            return null;
        }
        
        private void OnDeleteRulesetCompleted(object state) {
            if ((this.DeleteRulesetCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteRulesetCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteRulesetAsync(string ruleSetCode, string tenantId) {
            this.DeleteRulesetAsync(ruleSetCode, tenantId, null);
        }
        
        public void DeleteRulesetAsync(string ruleSetCode, string tenantId, object userState) {
            if ((this.onBeginDeleteRulesetDelegate == null)) {
                this.onBeginDeleteRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginDeleteRuleset);
            }
            if ((this.onEndDeleteRulesetDelegate == null)) {
                this.onEndDeleteRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndDeleteRuleset);
            }
            if ((this.onDeleteRulesetCompletedDelegate == null)) {
                this.onDeleteRulesetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteRulesetCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteRulesetDelegate, new object[] {
                        ruleSetCode,
                        tenantId}, this.onEndDeleteRulesetDelegate, this.onDeleteRulesetCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginGetRuleset(RuleContext context, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRuleset(context, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IRuleService.EndGetRuleset(System.IAsyncResult result) {
            return base.Channel.EndGetRuleset(result);
        }
        
        private System.IAsyncResult OnBeginGetRuleset(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RuleContext context = ((RuleContext)(inValues[0]));
            return ((IRuleService)(this)).BeginGetRuleset(context, callback, asyncState);
        }
        
        private object[] OnEndGetRuleset(System.IAsyncResult result) {
            string retVal = ((IRuleService)(this)).EndGetRuleset(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRulesetCompleted(object state) {
            if ((this.GetRulesetCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRulesetCompleted(this, new GetRulesetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRulesetAsync(RuleContext context) {
            this.GetRulesetAsync(context, null);
        }
        
        public void GetRulesetAsync(RuleContext context, object userState) {
            if ((this.onBeginGetRulesetDelegate == null)) {
                this.onBeginGetRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginGetRuleset);
            }
            if ((this.onEndGetRulesetDelegate == null)) {
                this.onEndGetRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndGetRuleset);
            }
            if ((this.onGetRulesetCompletedDelegate == null)) {
                this.onGetRulesetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRulesetCompleted);
            }
            base.InvokeAsync(this.onBeginGetRulesetDelegate, new object[] {
                        context}, this.onEndGetRulesetDelegate, this.onGetRulesetCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginGetVariablesList(ScreenContext screenContext, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetVariablesList(screenContext, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IRuleService.EndGetVariablesList(System.IAsyncResult result) {
            return base.Channel.EndGetVariablesList(result);
        }
        
        private System.IAsyncResult OnBeginGetVariablesList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ScreenContext screenContext = ((ScreenContext)(inValues[0]));
            return ((IRuleService)(this)).BeginGetVariablesList(screenContext, callback, asyncState);
        }
        
        private object[] OnEndGetVariablesList(System.IAsyncResult result) {
            string retVal = ((IRuleService)(this)).EndGetVariablesList(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetVariablesListCompleted(object state) {
            if ((this.GetVariablesListCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetVariablesListCompleted(this, new GetVariablesListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetVariablesListAsync(ScreenContext screenContext) {
            this.GetVariablesListAsync(screenContext, null);
        }
        
        public void GetVariablesListAsync(ScreenContext screenContext, object userState) {
            if ((this.onBeginGetVariablesListDelegate == null)) {
                this.onBeginGetVariablesListDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginGetVariablesList);
            }
            if ((this.onEndGetVariablesListDelegate == null)) {
                this.onEndGetVariablesListDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndGetVariablesList);
            }
            if ((this.onGetVariablesListCompletedDelegate == null)) {
                this.onGetVariablesListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetVariablesListCompleted);
            }
            base.InvokeAsync(this.onBeginGetVariablesListDelegate, new object[] {
                        screenContext}, this.onEndGetVariablesListDelegate, this.onGetVariablesListCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginReLoadRules(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReLoadRules(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IRuleService.EndReLoadRules(System.IAsyncResult result) {
            base.Channel.EndReLoadRules(result);
        }
        
        private System.IAsyncResult OnBeginReLoadRules(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IRuleService)(this)).BeginReLoadRules(callback, asyncState);
        }
        
        private object[] OnEndReLoadRules(System.IAsyncResult result) {
            ((IRuleService)(this)).EndReLoadRules(result);
            return null;
        }
        
        private void OnReLoadRulesCompleted(object state) {
            if ((this.ReLoadRulesCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.ReLoadRulesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReLoadRulesAsync() {
            this.ReLoadRulesAsync(null);
        }
        
        public void ReLoadRulesAsync(object userState) {
            if ((this.onBeginReLoadRulesDelegate == null)) {
                this.onBeginReLoadRulesDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginReLoadRules);
            }
            if ((this.onEndReLoadRulesDelegate == null)) {
                this.onEndReLoadRulesDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndReLoadRules);
            }
            if ((this.onReLoadRulesCompletedDelegate == null)) {
                this.onReLoadRulesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReLoadRulesCompleted);
            }
            base.InvokeAsync(this.onBeginReLoadRulesDelegate, null, this.onEndReLoadRulesDelegate, this.onReLoadRulesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IRuleService.BeginSaveRuleset(RuleContext context, string xmlRuleSet, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveRuleset(context, xmlRuleSet, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IRuleService.EndSaveRuleset(System.IAsyncResult result) {
            base.Channel.EndSaveRuleset(result);
        }
        
        private System.IAsyncResult OnBeginSaveRuleset(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RuleContext context = ((RuleContext)(inValues[0]));
            string xmlRuleSet = ((string)(inValues[1]));
            return ((IRuleService)(this)).BeginSaveRuleset(context, xmlRuleSet, callback, asyncState);
        }
        
        private object[] OnEndSaveRuleset(System.IAsyncResult result) {
            ((IRuleService)(this)).EndSaveRuleset(result);
            return null;
        }
        
        private void OnSaveRulesetCompleted(object state) {
            if ((this.SaveRulesetCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveRulesetCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveRulesetAsync(RuleContext context, string xmlRuleSet) {
            this.SaveRulesetAsync(context, xmlRuleSet, null);
        }
        
        public void SaveRulesetAsync(RuleContext context, string xmlRuleSet, object userState) {
            if ((this.onBeginSaveRulesetDelegate == null)) {
                this.onBeginSaveRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginSaveRuleset);
            }
            if ((this.onEndSaveRulesetDelegate == null)) {
                this.onEndSaveRulesetDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndSaveRuleset);
            }
            if ((this.onSaveRulesetCompletedDelegate == null)) {
                this.onSaveRulesetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveRulesetCompleted);
            }
            base.InvokeAsync(this.onBeginSaveRulesetDelegate, new object[] {
                        context,
                        xmlRuleSet}, this.onEndSaveRulesetDelegate, this.onSaveRulesetCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IRuleService>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<IRuleService>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<IRuleService>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IRuleService CreateChannel() {
            return new RuleServiceClientChannel(this);
        }
        
        private class RuleServiceClientChannel : System.ServiceModel.ClientBase<IRuleService>.ChannelBase<IRuleService>, IRuleService {
            
            public RuleServiceClientChannel(System.ServiceModel.ClientBase<IRuleService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginCopyAllRulesFromParent(string tenantId, string userId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = tenantId;
                _args[1] = userId;
                System.IAsyncResult _result = base.BeginInvoke("CopyAllRulesFromParent", _args, callback, asyncState);
                return _result;
            }
            
            public int EndCopyAllRulesFromParent(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("CopyAllRulesFromParent", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginCopyRulesetFromParent(string ruleSetCode, string tenantId, string userId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = ruleSetCode;
                _args[1] = tenantId;
                _args[2] = userId;
                System.IAsyncResult _result = base.BeginInvoke("CopyRulesetFromParent", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndCopyRulesetFromParent(System.IAsyncResult result) {
                object[] _args = new object[0];
                bool _result = ((bool)(base.EndInvoke("CopyRulesetFromParent", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginCreateRuleset(string ruleName, string category, string tenantId, string userId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = ruleName;
                _args[1] = category;
                _args[2] = tenantId;
                _args[3] = userId;
                System.IAsyncResult _result = base.BeginInvoke("CreateRuleset", _args, callback, asyncState);
                return _result;
            }
            
            public void EndCreateRuleset(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("CreateRuleset", _args, result);
            }
            
            public System.IAsyncResult BeginDeleteRuleset(string ruleSetCode, string tenantId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = ruleSetCode;
                _args[1] = tenantId;
                System.IAsyncResult _result = base.BeginInvoke("DeleteRuleset", _args, callback, asyncState);
                return _result;
            }
            
            public void EndDeleteRuleset(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("DeleteRuleset", _args, result);
            }
            
            public System.IAsyncResult BeginGetRuleset(RuleContext context, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = context;
                System.IAsyncResult _result = base.BeginInvoke("GetRuleset", _args, callback, asyncState);
                return _result;
            }
            
            public string EndGetRuleset(System.IAsyncResult result) {
                object[] _args = new object[0];
                string _result = ((string)(base.EndInvoke("GetRuleset", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetVariablesList(ScreenContext screenContext, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = screenContext;
                System.IAsyncResult _result = base.BeginInvoke("GetVariablesList", _args, callback, asyncState);
                return _result;
            }
            
            public string EndGetVariablesList(System.IAsyncResult result) {
                object[] _args = new object[0];
                string _result = ((string)(base.EndInvoke("GetVariablesList", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginReLoadRules(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("ReLoadRules", _args, callback, asyncState);
                return _result;
            }
            
            public void EndReLoadRules(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("ReLoadRules", _args, result);
            }
            
            public System.IAsyncResult BeginSaveRuleset(RuleContext context, string xmlRuleSet, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = context;
                _args[1] = xmlRuleSet;
                System.IAsyncResult _result = base.BeginInvoke("SaveRuleset", _args, callback, asyncState);
                return _result;
            }
            
            public void EndSaveRuleset(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("SaveRuleset", _args, result);
            }
        }
    }
}

#pragma warning restore 1591
