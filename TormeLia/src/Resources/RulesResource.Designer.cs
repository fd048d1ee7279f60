namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class RulesResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal RulesResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.RulesResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string e_AddActivityAccessDenied {
            get {
                return ResourceManager.GetString("e_AddActivityAccessDenied", resourceCulture);
            }
        }

        internal static string e_AddGlobalRuleAccessDenied {
            get {
                return ResourceManager.GetString("e_AddGlobalRuleAccessDenied", resourceCulture);
            }
        }

        internal static string e_AssemblyTypeName {
            get {
                return ResourceManager.GetString("e_AssemblyTypeName", resourceCulture);
            }
        }

        internal static string e_DeleteGlobalRuleDenied {
            get {
                return ResourceManager.GetString("e_DeleteGlobalRuleDenied", resourceCulture);
            }
        }

        internal static string e_DeleteRuleActivityAccessDenied {
            get {
                return ResourceManager.GetString("e_DeleteRuleActivityAccessDenied", resourceCulture);
            }
        }

        internal static string e_InvalidInput {
            get {
                return ResourceManager.GetString("e_InvalidInput", resourceCulture);
            }
        }

        internal static string e_RuleActivityIdEmpty {
            get {
                return ResourceManager.GetString("e_RuleActivityIdEmpty", resourceCulture);
            }
        }

        internal static string e_RuleActivityInvalid {
            get {
                return ResourceManager.GetString("e_RuleActivityInvalid", resourceCulture);
            }
        }

        internal static string e_RuleSet {
            get {
                return ResourceManager.GetString("e_RuleSet", resourceCulture);
            }
        }

        internal static string e_RulesetCode {
            get {
                return ResourceManager.GetString("e_RulesetCode", resourceCulture);
            }
        }

        internal static string e_RulesetCodeEmpty {
            get {
                return ResourceManager.GetString("e_RulesetCodeEmpty", resourceCulture);
            }
        }

        internal static string e_RulesetCodeOrNameEmpty {
            get {
                return ResourceManager.GetString("e_RulesetCodeOrNameEmpty", resourceCulture);
            }
        }

        internal static string e_RulesNotAvailable {
            get {
                return ResourceManager.GetString("e_RulesNotAvailable", resourceCulture);
            }
        }

        internal static string e_ServiceEndpoindInvalid {
            get {
                return ResourceManager.GetString("e_ServiceEndpoindInvalid", resourceCulture);
            }
        }

        internal static string e_UpdateGlobalRuleAccessDenied {
            get {
                return ResourceManager.GetString("e_UpdateGlobalRuleAccessDenied", resourceCulture);
            }
        }

        internal static string e_ValidXml {
            get {
                return ResourceManager.GetString("e_ValidXml", resourceCulture);
            }
        }

        internal static string e_ValueFormat {
            get {
                return ResourceManager.GetString("e_ValueFormat", resourceCulture);
            }
        }

        internal static string e_XmlInvalid {
            get {
                return ResourceManager.GetString("e_XmlInvalid", resourceCulture);
            }
        }

        internal static string s_AddActivity {
            get {
                return ResourceManager.GetString("s_AddActivity", resourceCulture);
            }
        }

        internal static string s_CreateRule {
            get {
                return ResourceManager.GetString("s_CreateRule", resourceCulture);
            }
        }

        internal static string s_DeleteRuleActivity {
            get {
                return ResourceManager.GetString("s_DeleteRuleActivity", resourceCulture);
            }
        }

        internal static string s_DeleteRuleset {
            get {
                return ResourceManager.GetString("s_DeleteRuleset", resourceCulture);
            }
        }

        internal static string s_Reset {
            get {
                return ResourceManager.GetString("s_Reset", resourceCulture);
            }
        }
    }
}
