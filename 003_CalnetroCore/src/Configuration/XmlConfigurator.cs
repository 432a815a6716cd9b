/*
 * XMLConfigurator
 * 
 * Performs all configurations using the XML configuration file
 */

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Calnetro.Core.Core;
using MvvmCross;
using MvvmCross.Base;

namespace Calnetro.Core.Configuration
{
    /***************************************************************************/

    public class XmlConfigurator : IConfigurator
    {
        #region Properties
        /// <summary>
        /// Gets or sets configuration xml string.
        /// </summary>
        private string ConfigXml { get; set; }

        /// <summary>
        /// Gets or sets parsed document.
        /// </summary>
        private XDocument Config { get; set; }

        /// <summary>
        /// Gets or sets property placeholder object.
        /// </summary>
        private IPropertyPlaceholder _propertyPlaceholder;

        /// <summary>
        /// Gets the resource loader.
        /// </summary>
        /// <value>The resource loader.</value>
        private readonly IMvxResourceLoader _resourceLoader;

        /// <summary>
        /// Gets or sets the PropertyPlaceholder.
        /// </summary>
        /// <value>The PropertyPlaceholder.</value>
        private IPropertyPlaceholder PropertyPlaceholder
        {
            // Resolved on first use rather than in the constructor, so the resolver only has to
            // hold an IPropertyPlaceholder by the time a string or primitive value is configured.
            // The result is cached in _propertyPlaceholder after that.
            get
            {
                if (_propertyPlaceholder == null)
                {
                    _propertyPlaceholder = Core.Resolver.CurrentResolver.Resolve<IPropertyPlaceholder>();
                }
                return _propertyPlaceholder;
            }
        }
        #endregion Properties


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Calnetro.Core.Configuration.XmlConfigurator"/> class.
        /// </summary>
        /// <param name="resourceLoader">Resource loader.</param>
        public XmlConfigurator(IMvxResourceLoader resourceLoader)
        {
            // The whole configuration file is read and parsed here. Both later methods use Config
            // and assume it is non-null.
            _resourceLoader = resourceLoader;
            try
            {
                ConfigXml = _resourceLoader.GetTextResource(Constants.Instance.ConfigLocation);
                Config = XDocument.Parse(ConfigXml);
            }
            catch (Exception ex)
            {
                // A missing resource or malformed XML is tracked and then rethrown, so the
                // configurator is never created without a parsed document.
                CalnetroEventHandler.CurrentHandler.Track(ex);
                throw;
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Bindings the specified App.
        /// </summary>
        public void ConfigureBindings()
        {
            try
            {
                // Each <bind> needs "service" and "to" attributes holding type names that
                // Type.GetType can resolve. A missing attribute causes a NullReferenceException,
                // which the catch in the loop tracks before it goes on with the next bind.
                foreach (var bind in  Config.Root.Element("bindings").Elements("bind"))
                {
                    try
                    {
                        var serviceTypeName = bind.Attribute("service").Value;
                        var implementTypeName = bind.Attribute("to").Value;

                        var serviceType = Type.GetType(serviceTypeName);
                        var implementType = Type.GetType(implementTypeName);
                        // An unresolvable name skips this bind. The exception is caught below and
                        // tracked, and the later binds are still registered.
                        if (serviceType == null || implementType == null)
                        {
                            var msg = string.Format("Unable to load type {0} for {1}", 
                                bind.Attribute("service").Value,
                                bind.Attribute("to").Value);
                            CalnetroEventHandler.CurrentHandler.Track(msg, CalnetroEventType.Diagnostic);
                            throw new ArgumentNullException(msg);
                        }
                        var singleton = bind.Attribute("singleton");
                        // Only the exact, case-sensitive text "true" makes a singleton. Any other
                        // value, or no attribute, registers a type that is constructed on each
                        // resolve.
                        if (singleton != null && singleton.Value == "true")
                        {
                            CalnetroEventHandler.CurrentHandler.Track(string.Format(
                                "Registering {0}", serviceType.FullName), CalnetroEventType.Diagnostic);
                            // The factory runs on first resolve, so the implementation's own
                            // dependencies only need to be registered by then, not at this point.
                            MvvmCross.Mvx.IoCProvider.RegisterSingleton(serviceType, () => MvvmCross.Mvx.IoCProvider.IoCConstruct(implementType));
                        }
                        else
                        {
                            MvvmCross.Mvx.IoCProvider.RegisterType(serviceType, implementType);
                        }
                    }
                    catch (Exception ex)
                    {
                        CalnetroEventHandler.CurrentHandler.Track(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                 CalnetroEventHandler.CurrentHandler.Track(ex);
            }
        }
        
        /// <summary>
        /// Configures the specifed object from the XML configuration file.
        /// </summary>
        /// <param name="obj">The object to configure.</param>
        public void Configure(object obj)
        {
            // Lookup is by the runtime type's full name. A subclass needs its own element under
            // <objects>; it does not inherit its base type's entry.
            Type type = obj.GetType();
            try
            {
                XElement el;
                try
                {
                    // Find the <object> tag that's associated with the object.
                    el = (from x in Config.Root.Element("objects").Descendants()
                          where x.Name == type.FullName
                          select x).Single();
                }
                catch
                {
                    // The object wasn't configured in the XML file at all
                    CalnetroEventHandler.CurrentHandler.Track("No object binding found for '" + type.FullName + "'", 
                                                             CalnetroEventType.Diagnostic);
                    return;
                }
                // A "name" that matches no public property makes prop null. The resulting
                // exception ends the loop, and properties already set keep their values.
                foreach (var propertyElement in el.Elements("property"))
                {
                    // Process each property in the object that has child
                    // elements.
                    PropertyInfo prop = type.GetProperty(propertyElement.Attribute("name").Value);
                    if (prop.PropertyType == typeof(string))
                    {
                        // Every string value goes through the placeholder processor before
                        // assignment, so placeholder syntax in the XML is resolved here.
                        prop.SetValue(obj, PropertyPlaceholder.ProcessProperty(propertyElement.Element("value").Value), null);
                    }
                    else if (PCLSupport.Reflection.IsPrimitive(prop.PropertyType))
                    {
                        // Invariant culture makes "1.5" parse the same way on every device locale.
                        var value = Convert.ChangeType(PropertyPlaceholder.ProcessProperty(propertyElement.Element("value").Value), prop.PropertyType, CultureInfo.InvariantCulture);
                        prop.SetValue(obj, value, null);
                    }
                    else if (PCLSupport.Reflection.IsGenericType(prop.PropertyType))
                    {
                        // Dictionary<,> is the only generic type handled. Other generic properties
                        // are left untouched.
                        if (prop.PropertyType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                        {
                            var gType = typeof(Dictionary<,>);
                            Type[] typeArgs = prop.PropertyType.GetGenericArguments();
                            var dictionary = (System.Collections.IDictionary)Activator.CreateInstance(gType.MakeGenericType(typeArgs));

                            foreach (var entry in propertyElement.Descendants("entry"))
                            {
                                // Keys are added as raw strings and values as processed strings. A
                                // dictionary whose type arguments are not string can therefore
                                // throw on Add. A duplicate key also throws, through
                                // IDictionary.Add.
                                dictionary.Add(entry.Element("key").Value , PropertyPlaceholder.ProcessProperty(entry.Element("value").Value));
                            }
                            prop.SetValue(obj, dictionary, null);
                        }
                    }
                    else if (PCLSupport.Reflection.IsClass(prop.PropertyType))
                    {
                        // Class-typed properties get a fresh container-built instance. Any XML
                        // content under the property is ignored.
                        prop.SetValue(obj, MvvmCross.Mvx.IoCProvider.IoCConstruct(prop.PropertyType), null);
                    }
                    else if (PCLSupport.Reflection.IsInterface(prop.PropertyType))
                    {
                     // Interface-typed properties take whatever the container resolves, which
                     // makes the order relative to ConfigureBindings matter.
                     prop.SetValue(obj, MvvmCross.Mvx.IoCProvider.Resolve(prop.PropertyType), null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while setting properties is tracked and not rethrown, so callers
                // cannot tell whether the object was fully configured.
                CalnetroEventHandler.CurrentHandler.Track(ex);
            }
        }
        #endregion Methods

    }
}
