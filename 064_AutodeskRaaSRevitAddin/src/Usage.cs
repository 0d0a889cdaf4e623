using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
[XmlRoot(Namespace = "", IsNullable = false)]
public class Usage
{
    private UsageService[] serviceField;

    private string userIdField;

    [XmlElement("Service", Form = XmlSchemaForm.Unqualified)]
    public UsageService[] Service
    {
        get
        {
            return this.serviceField;
        }
        set
        {
            this.serviceField = value;
        }
    }

    [XmlAttribute]
    public string UserId
    {
        get
        {
            return this.userIdField;
        }
        set
        {
            this.userIdField = value;
        }
    }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
public class UsageService
{
    private string serviceNameField;

    private string currentUsageField;

    private string freeQuotaField;

    private string subscriptionQuotaField;

    private string serviceTypeField;

    private string subscriptionTypeField;

    private string serviceLevelField;

    private string serviceStatusField;

    private string unitsField;

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string ServiceName
    {
        get
        {
            return this.serviceNameField;
        }
        set
        {
            this.serviceNameField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string CurrentUsage
    {
        get
        {
            return this.currentUsageField;
        }
        set
        {
            this.currentUsageField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string FreeQuota
    {
        get
        {
            return this.freeQuotaField;
        }
        set
        {
            this.freeQuotaField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string SubscriptionQuota
    {
        get
        {
            return this.subscriptionQuotaField;
        }
        set
        {
            this.subscriptionQuotaField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string ServiceType
    {
        get
        {
            return this.serviceTypeField;
        }
        set
        {
            this.serviceTypeField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string SubscriptionType
    {
        get
        {
            return this.subscriptionTypeField;
        }
        set
        {
            this.subscriptionTypeField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string ServiceLevel
    {
        get
        {
            return this.serviceLevelField;
        }
        set
        {
            this.serviceLevelField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string ServiceStatus
    {
        get
        {
            return this.serviceStatusField;
        }
        set
        {
            this.serviceStatusField = value;
        }
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public string Units
    {
        get
        {
            return this.unitsField;
        }
        set
        {
            this.unitsField = value;
        }
    }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
[XmlRoot(Namespace = "", IsNullable = false)]
public class NewDataSet
{
    private Usage[] itemsField;

    [XmlElement("Usage")]
    public Usage[] Items
    {
        get
        {
            return this.itemsField;
        }
        set
        {
            this.itemsField = value;
        }
    }
}
