namespace BooksView.BooksView_XamlTypeInfo
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Reflection;
    using global::Windows.UI.Xaml;
    using global::Windows.UI.Xaml.Data;
    using global::Windows.UI.Xaml.Input;
    using global::Windows.UI.Xaml.Media;
    using global::Windows.UI.Xaml.Media.Animation;
    using global::Windows.UI.Xaml.Navigation;
    using global::Windows.UI.Xaml.Shapes;
    using global::BooksView;
    
        #pragma warning disable 1591 // Disable missing XML comment warnings for XamlTypeInfoProvider members.
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
        internal class XamlTypeInfoProvider
        {
            public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
            {
                string typeName;
                global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;

                if (_xamlTypeToStandardName.TryGetValue(type, out typeName))
                {
                    xamlType = GetXamlTypeByName(typeName);
                }
                else
                {
                    xamlType = GetXamlTypeByName(type.FullName);
                }

                return xamlType;
            }
            
            public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
            {
                if (string.IsNullOrEmpty(typeName)) return null;

                global::Windows.UI.Xaml.Markup.IXamlType xamlType;

                if (_xamlTypes.TryGetValue(typeName, out xamlType))
                {
                    return xamlType;
                }

                xamlType = CreateXamlType(typeName);

                if (xamlType != null)
                {
                    _xamlTypes.Add(typeName, xamlType);

                }

                return xamlType;
            }

            public global::Windows.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
            {
                if (string.IsNullOrEmpty(longMemberName)) return null;

                global::Windows.UI.Xaml.Markup.IXamlMember member;

                if (_xamlMembers.TryGetValue(longMemberName, out member))
                {
                    return member;
                }

                member = CreateXamlMember(longMemberName);

                if (member != null)
                {
                    _xamlMembers.Add(longMemberName, member);
                }

                return member;
            }

            private Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypes = new Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType>();
            private Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember> _xamlMembers = new Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember>();
            private Dictionary<Type, string> _xamlTypeToStandardName = new Dictionary<Type, string>();

            private void AddToMapOfTypeToStandardName(Type t, string str)
            {
                if (!_xamlTypeToStandardName.ContainsKey(t))
                {
                    _xamlTypeToStandardName.Add(t, str);
                }
            }

            private object Activate_0_BookViewer() { return new global::BooksView.BookViewer(); }
            private object Activate_1_SearchMarkInfo() { return new global::BooksView.SearchMarkInfo(); }
            private object Activate_3_PageTransition() { return new global::BooksView.PageTransition(); }
            private object Activate_4_BookViewerPortrait() { return new global::BooksView.BookViewerPortrait(); }
            private global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(string typeName)
            {
                XamlSystemBaseType xamlType = null;
                XamlUserType userType;
                string typeNameWithoutAssemblyName = typeName;
                
                switch (typeNameWithoutAssemblyName)
                {
                    case "Windows.UI.Xaml.Controls.UserControl":
                        xamlType = new XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Controls.UserControl));
                        break;
                    case "Boolean":
                        xamlType = new XamlSystemBaseType(typeName, typeof(global::System.Boolean));
                        break;
                    case "Object":
                        xamlType = new XamlSystemBaseType(typeName, typeof(global::System.Object));
                        break;
                    case "Windows.UI.Xaml.DependencyObject":
                        xamlType = new XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.DependencyObject));
                        break;
                    case "Int32":
                        xamlType = new XamlSystemBaseType(typeName, typeof(global::System.Int32));
                        break;
                    case "BooksView.BookViewer":
                        userType = new XamlUserType(this, typeName, typeof(global::BooksView.BookViewer), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                        userType.Activator = Activate_0_BookViewer;
                        userType.AddMemberName("disableTouch");
                        AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                        userType.AddMemberName("m");
                        userType.AddMemberName("PageProvider");
                        userType.AddMemberName("PageTransition");
                        userType.AddMemberName("ChapterIndex");
                        AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                        userType.AddMemberName("PageIndex");
                        AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                        xamlType = userType;
                        break;
                    case "BooksView.SearchMarkInfo":
                        userType = new XamlUserType(this, typeName, typeof(global::BooksView.SearchMarkInfo), GetXamlTypeByName("Object"));
                        userType.Activator = Activate_1_SearchMarkInfo;
                        xamlType = userType;
                        break;
                    case "BooksView.IPageProvider":
                        userType = new XamlUserType(this, typeName, typeof(global::BooksView.IPageProvider), null);

                        xamlType = userType;
                        break;
                        case "BooksView.PageTransition":
                        userType = new XamlUserType(this, typeName, typeof(global::BooksView.PageTransition), GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                        userType.Activator = Activate_3_PageTransition;
                        xamlType = userType;
                        break;
                    case "BooksView.BookViewerPortrait":
                        userType = new XamlUserType(this, typeName, typeof(global::BooksView.BookViewerPortrait), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                        userType.Activator = Activate_4_BookViewerPortrait;
                        userType.AddMemberName("disableTouch");
                        AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                        userType.AddMemberName("m");
                        userType.AddMemberName("PageProvider");
                        userType.AddMemberName("PageTransition");
                        userType.AddMemberName("ChapterIndex");
                        AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                        userType.AddMemberName("PageIndex");
                        AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                        xamlType = userType;
                        break;
                }
                return xamlType;
            }

            private object get_0_BookViewer_disableTouch(object instance)
            {
                var that = (global::BooksView.BookViewer)instance;
                return that.disableTouch;
            }
            private void set_0_BookViewer_disableTouch(object instance, object Value)
            {
                var that = (global::BooksView.BookViewer)instance;
                that.disableTouch = (global::System.Boolean)Value;
            }
            private object get_1_BookViewer_m(object instance)
            {
                var that = (global::BooksView.BookViewer)instance;
                return that.m;
            }
            private void set_1_BookViewer_m(object instance, object Value)
            {
                var that = (global::BooksView.BookViewer)instance;
                that.m = (global::BooksView.SearchMarkInfo)Value;
            }
            private object get_2_BookViewer_PageProvider(object instance)
            {
                var that = (global::BooksView.BookViewer)instance;
                return that.PageProvider;
            }
            private void set_2_BookViewer_PageProvider(object instance, object Value)
            {
                var that = (global::BooksView.BookViewer)instance;
                that.PageProvider = (global::BooksView.IPageProvider)Value;
            }
            private object get_3_BookViewer_PageTransition(object instance)
            {
                var that = (global::BooksView.BookViewer)instance;
                return that.PageTransition;
            }
            private void set_3_BookViewer_PageTransition(object instance, object Value)
            {
                var that = (global::BooksView.BookViewer)instance;
                that.PageTransition = (global::BooksView.PageTransition)Value;
            }
            private object get_4_BookViewer_ChapterIndex(object instance)
            {
                var that = (global::BooksView.BookViewer)instance;
                return that.ChapterIndex;
            }
            private object get_5_BookViewer_PageIndex(object instance)
            {
                var that = (global::BooksView.BookViewer)instance;
                return that.PageIndex;
            }
            private object get_6_BookViewerPortrait_disableTouch(object instance)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                return that.disableTouch;
            }
            private void set_6_BookViewerPortrait_disableTouch(object instance, object Value)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                that.disableTouch = (global::System.Boolean)Value;
            }
            private object get_7_BookViewerPortrait_m(object instance)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                return that.m;
            }
            private void set_7_BookViewerPortrait_m(object instance, object Value)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                that.m = (global::BooksView.SearchMarkInfo)Value;
            }
            private object get_8_BookViewerPortrait_PageProvider(object instance)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                return that.PageProvider;
            }
            private void set_8_BookViewerPortrait_PageProvider(object instance, object Value)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                that.PageProvider = (global::BooksView.IPageProvider)Value;
            }
            private object get_9_BookViewerPortrait_PageTransition(object instance)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                return that.PageTransition;
            }
            private void set_9_BookViewerPortrait_PageTransition(object instance, object Value)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                that.PageTransition = (global::BooksView.PageTransition)Value;
            }
            private object get_10_BookViewerPortrait_ChapterIndex(object instance)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                return that.ChapterIndex;
            }
            private object get_11_BookViewerPortrait_PageIndex(object instance)
            {
                var that = (global::BooksView.BookViewerPortrait)instance;
                return that.PageIndex;
            }
            private global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
            {
                XamlMember xamlMember = null;
                string memberName = longMemberName;

                switch (memberName)
                {
                    case "BooksView.BookViewer.disableTouch":
                        XamlUserType userType0 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewer");
                        xamlMember = new XamlMember(this, "disableTouch", "Boolean");
                        xamlMember.Getter = get_0_BookViewer_disableTouch;
                        xamlMember.Setter = set_0_BookViewer_disableTouch;
                        break;
                    case "BooksView.BookViewer.m":
                        XamlUserType userType1 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewer");
                        xamlMember = new XamlMember(this, "m", "BooksView.SearchMarkInfo");
                        xamlMember.Getter = get_1_BookViewer_m;
                        xamlMember.Setter = set_1_BookViewer_m;
                        break;
                    case "BooksView.BookViewer.PageProvider":
                        XamlUserType userType2 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewer");
                        xamlMember = new XamlMember(this, "PageProvider", "BooksView.IPageProvider");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_2_BookViewer_PageProvider;
                        xamlMember.Setter = set_2_BookViewer_PageProvider;
                        break;
                    case "BooksView.BookViewer.PageTransition":
                        XamlUserType userType3 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewer");
                        xamlMember = new XamlMember(this, "PageTransition", "BooksView.PageTransition");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_3_BookViewer_PageTransition;
                        xamlMember.Setter = set_3_BookViewer_PageTransition;
                        break;
                    case "BooksView.BookViewer.ChapterIndex":
                        XamlUserType userType4 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewer");
                        xamlMember = new XamlMember(this, "ChapterIndex", "Int32");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_4_BookViewer_ChapterIndex;
                        xamlMember.SetIsReadOnly();
                        break;
                    case "BooksView.BookViewer.PageIndex":
                        XamlUserType userType5 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewer");
                        xamlMember = new XamlMember(this, "PageIndex", "Int32");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_5_BookViewer_PageIndex;
                        xamlMember.SetIsReadOnly();
                        break;
                    case "BooksView.BookViewerPortrait.disableTouch":
                        XamlUserType userType6 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewerPortrait");
                        xamlMember = new XamlMember(this, "disableTouch", "Boolean");
                        xamlMember.Getter = get_6_BookViewerPortrait_disableTouch;
                        xamlMember.Setter = set_6_BookViewerPortrait_disableTouch;
                        break;
                    case "BooksView.BookViewerPortrait.m":
                        XamlUserType userType7 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewerPortrait");
                        xamlMember = new XamlMember(this, "m", "BooksView.SearchMarkInfo");
                        xamlMember.Getter = get_7_BookViewerPortrait_m;
                        xamlMember.Setter = set_7_BookViewerPortrait_m;
                        break;
                    case "BooksView.BookViewerPortrait.PageProvider":
                        XamlUserType userType8 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewerPortrait");
                        xamlMember = new XamlMember(this, "PageProvider", "BooksView.IPageProvider");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_8_BookViewerPortrait_PageProvider;
                        xamlMember.Setter = set_8_BookViewerPortrait_PageProvider;
                        break;
                    case "BooksView.BookViewerPortrait.PageTransition":
                        XamlUserType userType9 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewerPortrait");
                        xamlMember = new XamlMember(this, "PageTransition", "BooksView.PageTransition");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_9_BookViewerPortrait_PageTransition;
                        xamlMember.Setter = set_9_BookViewerPortrait_PageTransition;
                        break;
                    case "BooksView.BookViewerPortrait.ChapterIndex":
                        XamlUserType userType10 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewerPortrait");
                        xamlMember = new XamlMember(this, "ChapterIndex", "Int32");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_10_BookViewerPortrait_ChapterIndex;
                        xamlMember.SetIsReadOnly();
                        break;
                    case "BooksView.BookViewerPortrait.PageIndex":
                        XamlUserType userType11 = (XamlUserType)GetXamlTypeByName("BooksView.BookViewerPortrait");
                        xamlMember = new XamlMember(this, "PageIndex", "Int32");
                        xamlMember.SetIsDependencyProperty();
                        xamlMember.Getter = get_11_BookViewerPortrait_PageIndex;
                        xamlMember.SetIsReadOnly();
                        break;
                }
                return xamlMember;
            }
        }
        #pragma warning restore 1591

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
        internal class XamlSystemBaseType : global::Windows.UI.Xaml.Markup.IXamlType
        {
            string _fullName;
            Type _underlyingType;

            public XamlSystemBaseType(string fullName, Type underlyingType)
            {
                _fullName = fullName;
                _underlyingType = underlyingType;
            }

            public string FullName 
            { 
                get { return _fullName; }
            }

            public Type UnderlyingType
            {
                get
                {
                    return _underlyingType; 
                }
            }

            public virtual global::Windows.UI.Xaml.Markup.IXamlType BaseType
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual global::Windows.UI.Xaml.Markup.IXamlMember ContentProperty
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual global::Windows.UI.Xaml.Markup.IXamlMember GetMember(string name)
            {
                throw new global::System.NotImplementedException();
            }

            public virtual bool IsArray
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual bool IsCollection
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual bool IsConstructible
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual bool IsDictionary
            {
                get
                {
                   throw new global::System.NotImplementedException();
                }
            }

            public virtual bool IsMarkupExtension
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual bool IsBindable
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual global::Windows.UI.Xaml.Markup.IXamlType ItemType
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual global::Windows.UI.Xaml.Markup.IXamlType KeyType
            {
                get
                {
                    throw new global::System.NotImplementedException();
                }
            }

            public virtual object ActivateInstance() 
            {
                throw new global::System.NotImplementedException();
            }

            public virtual void AddToMap(object instance, object key, object item)
            {
                throw new global::System.NotImplementedException();
            }

            public virtual void AddToVector(object instance, object item)
            {
                throw new global::System.NotImplementedException();
            }

            public virtual void RunInitializer()
            {
                throw new global::System.NotImplementedException();
            }

            public virtual object CreateFromString(string input)
            {
                throw new global::System.NotImplementedException();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
        internal class XamlUserType : XamlSystemBaseType
        {
            XamlTypeInfoProvider _provider;
            global::Windows.UI.Xaml.Markup.IXamlType _baseType;
            bool _isArray;
            bool _isMarkupExtension;
            bool _isBindable;
            string _contentPropertyName;
            string _itemTypeName;
            string _keyTypeName;
            Dictionary<string, string> _memberNames;
            Dictionary<string, object> _enumValues;

            public XamlUserType(XamlTypeInfoProvider provider, string fullName, Type fullType, global::Windows.UI.Xaml.Markup.IXamlType baseType) : base(fullName, fullType) 
            {
                _provider = provider;
                _baseType = baseType;
            }
        
            public override global::Windows.UI.Xaml.Markup.IXamlType BaseType
            {
                get
                {
                    return _baseType;
                }
            }

            public override bool IsArray
            {
                get
                {
                    return _isArray;
                }
            }

            public override bool IsCollection
            {
                get
                {
                    return CollectionAdd != null;
                }
            }

            public override bool IsConstructible
            {
                get
                {
                    return Activator != null;
                }
            }

            public override bool IsDictionary
            {
                get
                {
                    return DictionaryAdd != null;
                }
            }

            public override bool IsMarkupExtension
            {
                get
                {
                    return _isMarkupExtension;
                }
            }

            public override bool IsBindable
            {
                get
                {
                    return _isBindable;
                }
            }

            public override global::Windows.UI.Xaml.Markup.IXamlMember ContentProperty
            {
                get
                {
                    return _provider.GetMemberByLongName(_contentPropertyName);
                }
            }

            public override global::Windows.UI.Xaml.Markup.IXamlType ItemType
            {
                get
                {
                    return _provider.GetXamlTypeByName(_itemTypeName);
                }
            }

            public override global::Windows.UI.Xaml.Markup.IXamlType KeyType
            {
                get
                {
                    return _provider.GetXamlTypeByName(_keyTypeName);
                }
            }

            public override global::Windows.UI.Xaml.Markup.IXamlMember GetMember(string name)
            {
                if (_memberNames == null) return null;
                string longMemberName;
                if (_memberNames.TryGetValue(name, out longMemberName))
                {
                    return _provider.GetMemberByLongName(longMemberName);
                }
                return null;
            }

            public override object ActivateInstance() 
            {
                return this.Activator();
            }
            public override void AddToMap(object instance, object key, object item) 
            {
                DictionaryAdd(instance, key, item);
            }
            public override void AddToVector(object instance, object item)
            {
                CollectionAdd(instance, item);
            }

            public override void RunInitializer()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(UnderlyingType.TypeHandle); 
            }
            
            public override object CreateFromString(string input)
            {
                if (_enumValues != null)
                {
                    int value = 0;
                    
                    string[] valueParts = input.Split(',');

                    object enumValue;
                    int enumIntValue;
                    foreach (string valuePart in valueParts)
                    {
                        enumIntValue = 0;

                        try
                        {
                            if (_enumValues.TryGetValue(valuePart.Trim(), out enumValue))
                            {
                                enumIntValue = Convert.ToInt32(enumValue);
                            }
                            else
                            {
                                try
                                {
                                    enumIntValue = Convert.ToInt32(valuePart.Trim());
                                }
                                catch (FormatException)
                                {
                                    foreach (var key  in _enumValues.Keys)
                                    {
                                        if (string.Compare(valuePart.Trim(), key, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            if (_enumValues.TryGetValue(key.Trim(), out enumValue))
                                            {
                                                enumIntValue = Convert.ToInt32(enumValue);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            value |= enumIntValue;

                        }
                        catch (FormatException)
                        {
                            throw new ArgumentException(input, this.FullName) ;
                        }
                    }

                    return value;
                }
                throw new ArgumentException(input, this.FullName) ;
            }

            public Activator Activator
            {
                get; set;
            }

            public AddToDictionary DictionaryAdd
            {
                get; set;
            }

            public AddToCollection CollectionAdd
            {
                get; set;
            }
            public void SetContentPropertyName(string contentPropertyName)
            {
                _contentPropertyName = contentPropertyName;
            }

            public void SetIsArray()
            {
                _isArray = true;
            }

            public void SetIsMarkupExtension()
            {
                _isMarkupExtension = true;
            }

            public void SetIsBindable()
            {
                _isBindable = true;
            }

            public void SetItemTypeName(string itemTypeName)
            {
                _itemTypeName = itemTypeName;
            }

            public void SetKeyTypeName(string keyTypeName)
            {
                _keyTypeName = keyTypeName;
            }

            public void AddMemberName(string shortName)
            {
                if (_memberNames == null) 
                    _memberNames = new Dictionary<string, string>();
                _memberNames.Add(shortName, FullName + "." + shortName);
            }

            public void AddEnumValue(string name, object value)
            {
                if (_enumValues == null)
                    _enumValues = new Dictionary<string, object>();
                _enumValues.Add(name, value);
            }
        }

        /// <summary>
        /// What an app's XAML asks for this library's types; it hands each request on to
        /// XamlTypeInfoProvider.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class XamlMetaDataProvider : global::Windows.UI.Xaml.Markup.IXamlMetadataProvider
        {
            private XamlTypeInfoProvider _provider = new XamlTypeInfoProvider();

            public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)
            {
                return _provider.GetXamlTypeByType(type);
            }

            public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)
            {
                return _provider.GetXamlTypeByName(fullName);
            }

            public global::Windows.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()
            {
                return new global::Windows.UI.Xaml.Markup.XmlnsDefinition[0];
            }
        }

        internal delegate object Activator();
        internal delegate void AddToCollection(object instance, object item);
        internal delegate void AddToDictionary(object instance, object key, object item);

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal class XamlMember : global::Windows.UI.Xaml.Markup.IXamlMember
        {
            XamlTypeInfoProvider _provider;
            string _name;
            string _typeName;
            bool _isDependencyProperty;
            bool _isReadOnly;

            public XamlMember(XamlTypeInfoProvider provider, string name, string typeName)
            {
                _provider = provider;
                _name = name;
                _typeName = typeName;
            }

            public string Name
            {
                get { return _name; }
            }

            public global::Windows.UI.Xaml.Markup.IXamlType Type
            {
                get { return _provider.GetXamlTypeByName(_typeName); }
            }

            public global::Windows.UI.Xaml.Markup.IXamlType TargetType
            {
                get { return null; }
            }

            public bool IsAttachable
            {
                get { return false; }
            }

            public bool IsDependencyProperty
            {
                get { return _isDependencyProperty; }
            }

            public bool IsReadOnly
            {
                get { return _isReadOnly; }
            }

            public Func<object, object> Getter { get; set; }

            public Action<object, object> Setter { get; set; }

            public void SetIsDependencyProperty()
            {
                _isDependencyProperty = true;
            }

            public void SetIsReadOnly()
            {
                _isReadOnly = true;
            }

            public object GetValue(object instance)
            {
                if (Getter != null)
                    return Getter(instance);
                else
                    throw new InvalidOperationException("GetValue");
            }

            public void SetValue(object instance, object value)
            {
                if (Setter != null)
                    Setter(instance, value);
                else
                    throw new InvalidOperationException("SetValue");
            }
        }

}
