namespace NorbeVex.BusinessRules.UI.RuleServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ScreenType", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Core")]
    public enum ScreenType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecisionTable = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConditionAction = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RulesetLevel", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Core")]
    public enum RulesetLevel : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClientLevel = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PlanLevel = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PlanTypeLevel = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="", ConfigurationName="RuleServiceReference.IRuleService")]
    public interface IRuleService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/CopyAllRulesFromParent", ReplyAction="urn:IRuleService/CopyAllRulesFromParentResponse")]
        System.IAsyncResult BeginCopyAllRulesFromParent(string tenantId, string userId, System.AsyncCallback callback, object asyncState);
        
        int EndCopyAllRulesFromParent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/CopyRulesetFromParent", ReplyAction="urn:IRuleService/CopyRulesetFromParentResponse")]
        System.IAsyncResult BeginCopyRulesetFromParent(string ruleSetCode, string tenantId, string userId, System.AsyncCallback callback, object asyncState);
        
        bool EndCopyRulesetFromParent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/CreateRuleset", ReplyAction="urn:IRuleService/CreateRulesetResponse")]
        System.IAsyncResult BeginCreateRuleset(string ruleName, string category, string tenantId, string userId, System.AsyncCallback callback, object asyncState);
        
        void EndCreateRuleset(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/DeleteRuleset", ReplyAction="urn:IRuleService/DeleteRulesetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NorbeVex.BusinessRules.UI.RuleServiceReference.ServiceFaultContract), Action="urn:IRuleService/DeleteRulesetServiceFaultContractFault", Name="ServiceFaultContract", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Services")]
        System.IAsyncResult BeginDeleteRuleset(string ruleSetCode, string tenantId, System.AsyncCallback callback, object asyncState);
        
        void EndDeleteRuleset(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/GetRuleset", ReplyAction="urn:IRuleService/GetRulesetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NorbeVex.BusinessRules.UI.RuleServiceReference.ServiceFaultContract), Action="urn:IRuleService/GetRulesetServiceFaultContractFault", Name="ServiceFaultContract", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Services")]
        System.IAsyncResult BeginGetRuleset(NorbeVex.BusinessRules.UI.RuleServiceReference.RuleContext context, System.AsyncCallback callback, object asyncState);
        
        string EndGetRuleset(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/GetVariablesList", ReplyAction="urn:IRuleService/GetVariablesListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NorbeVex.BusinessRules.UI.RuleServiceReference.ServiceFaultContract), Action="urn:IRuleService/GetVariablesListServiceFaultContractFault", Name="ServiceFaultContract", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Services")]
        System.IAsyncResult BeginGetVariablesList(NorbeVex.BusinessRules.UI.RuleServiceReference.ScreenContext screenContext, System.AsyncCallback callback, object asyncState);
        
        string EndGetVariablesList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/ReLoadRules", ReplyAction="urn:IRuleService/ReLoadRulesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NorbeVex.BusinessRules.UI.RuleServiceReference.ServiceFaultContract), Action="urn:IRuleService/ReLoadRulesServiceFaultContractFault", Name="ServiceFaultContract", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Services")]
        System.IAsyncResult BeginReLoadRules(System.AsyncCallback callback, object asyncState);
        
        void EndReLoadRules(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:IRuleService/SaveRuleset", ReplyAction="urn:IRuleService/SaveRulesetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NorbeVex.BusinessRules.UI.RuleServiceReference.ServiceFaultContract), Action="urn:IRuleService/SaveRulesetServiceFaultContractFault", Name="ServiceFaultContract", Namespace="http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Services")]
        System.IAsyncResult BeginSaveRuleset(NorbeVex.BusinessRules.UI.RuleServiceReference.RuleContext context, string xmlRuleSet, System.AsyncCallback callback, object asyncState);
        
        void EndSaveRuleset(System.IAsyncResult result);
    }
}
