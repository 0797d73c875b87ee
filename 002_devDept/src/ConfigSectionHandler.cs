/// <summary>
/// Builds a WebRequestConfig from one XML configuration section. Attributes on the section element
/// set the timeout, the default-credentials flag and the user agent. Each child element then either
/// replaces the proxy or adds one or more headers. When a parent WebRequestConfig is passed in,
/// settings are applied on top of it, so nested configuration levels build on each other. Any
/// unrecognised attribute or child element, and any malformed value, ends in a
/// ConfigurationErrorsException that points at the section or the child. Header values can be
/// literal text or can come from the registry, either as one default value or as a set of values
/// under a key.
/// </summary>
internal sealed class ConfigSectionHandler : System.Configuration.IConfigurationSectionHandler
{
    public ConfigSectionHandler()
    {
    }

    public object Create(object parent, object configContext, System.Xml.XmlNode section)
    {
        // When parent is a WebRequestConfig, that same instance is changed and returned rather
        // than a copy; otherwise a fresh default object is used.
        WebRequestConfig config = parent is WebRequestConfig ? parent as WebRequestConfig : new WebRequestConfig();
        // A missing section returns the inherited or default settings unchanged.
        if (section == null)
        {
            return config;
        }

        foreach (System.Xml.XmlAttribute attribute in section.Attributes)
        {
            // Attributes are matched by local name, so a namespace prefix on the attribute does
            // not affect the match.
            string attributeName = attribute.LocalName;
            if (attributeName != null && attributeName == StringTable.GetString(-908922208))
            {
                try
                {
                    // XmlConvert expects the invariant XML number format. A FormatException
                    // becomes a configuration error that names the bad value and the attribute,
                    // and it keeps the original exception as the inner one.
                    config.TimeoutMs = System.Xml.XmlConvert.ToInt32(attribute.Value.Trim());
                }
                catch (System.FormatException ex)
                {
                    throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922142), new object[]
                    {
                        attribute.Value,
                        StringTable.GetString(-908922208),
                        StringTable.GetString(-908922564)
                    }), ex, section);
                }
            }
            else if (attributeName != null && attributeName == StringTable.GetString(-908922229))
            {
                try
                {
                    // XmlConvert.ToBoolean accepts true, false, 1 and 0 after trimming; any other
                    // text becomes a configuration error that names the value and the attribute.
                    config.UseDefaultCredentials = System.Xml.XmlConvert.ToBoolean(attribute.Value.Trim());
                }
                catch (System.FormatException ex)
                {
                    throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922142), new object[]
                    {
                        attribute.Value,
                        StringTable.GetString(-908922229),
                        StringTable.GetString(-908922564)
                    }), ex, section);
                }
            }
            else if (attributeName != null && attributeName == StringTable.GetString(-908922121))
            {
                // The user agent is stored verbatim, without the trimming applied to the numeric
                // and boolean attributes.
                config.UserAgent = attribute.Value;
            }
            else
            {
                // An attribute on the section element that matches none of the three names is
                // rejected, not ignored.
                throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922578), new object[]
                {
                    attribute.LocalName,
                    StringTable.GetString(-908947261)
                }), section);
            }
        }

        foreach (System.Xml.XmlNode child in section.ChildNodes)
        {
            // Whitespace, comments and other non-element nodes are skipped, so formatting inside
            // the section does not cause errors.
            if (child.NodeType != System.Xml.XmlNodeType.Element)
            {
                continue;
            }

            // The proxy element is matched by its full Name, while the header element below is
            // matched by LocalName, so a namespace prefix stops a proxy element from matching
            // here.
            if (child.Name == StringTable.GetString(-908922620))
            {
                string user = null;
                string domain = null;
                string password = null;
                string address = null;

                // All four proxy attributes are optional and trimmed. Any attribute that is not
                // given stays null and is passed on as null.
                foreach (System.Xml.XmlAttribute attribute in child.Attributes)
                {
                    string attributeName = attribute.LocalName;
                    if (attributeName != null && attributeName == StringTable.GetString(-908922504))
                    {
                        if (attribute.Value != null)
                        {
                            user = attribute.Value.Trim();
                        }
                    }
                    else if (attributeName != null && attributeName == StringTable.GetString(-908922513))
                    {
                        if (attribute.Value != null)
                        {
                            password = attribute.Value.Trim();
                        }
                    }
                    else if (attributeName != null && attributeName == StringTable.GetString(-908922530))
                    {
                        if (attribute.Value != null)
                        {
                            domain = attribute.Value.Trim();
                        }
                    }
                    else if (attributeName != null && attributeName == StringTable.GetString(-908950678))
                    {
                        if (attribute.Value != null)
                        {
                            address = attribute.Value.Trim();
                        }
                    }
                    else
                    {
                        throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922578), new object[]
                        {
                            attribute.LocalName,
                            StringTable.GetString(-908922620)
                        }), section);
                    }
                }

                // When no separate domain attribute is given, SplitDomainUser divides the user
                // value into user and domain and writes both back through out parameters.
                if (domain == null && user != null)
                {
                    SupportUtilities.SplitDomainUser(user, out user, out domain);
                }

                // Each proxy element replaces config.Proxy, so when there are several proxy
                // elements the last one wins.
                config.Proxy = SupportUtilities.CreateWebProxy(address, user, password, domain);
            }
            else if (child.LocalName == StringTable.GetString(-908923691))
            {
                string headerName = null;
                string headerValue = null;
                string registryPath = null;
                foreach (System.Xml.XmlAttribute attribute in child.Attributes)
                {
                    string attributeName = attribute.LocalName;
                    if (attributeName != null && attributeName == StringTable.GetString(-908922541))
                    {
                        // The header name is trimmed; the literal value and the registry path are
                        // kept untrimmed.
                        headerName = attribute.Value.Trim();
                    }
                    else if (attributeName != null && attributeName == StringTable.GetString(-908922196))
                    {
                        // The value and registry-path attributes exclude each other. The error is
                        // raised on whichever of the two appears second in the element.
                        if (registryPath != null)
                        {
                            throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922452), new object[]
                            {
                                attribute.LocalName,
                                StringTable.GetString(-908922435),
                                StringTable.GetString(-908923691)
                            }), section);
                        }

                        headerValue = attribute.Value;
                    }
                    else if (attributeName != null && attributeName == StringTable.GetString(-908922435))
                    {
                        if (headerValue != null)
                        {
                            throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922452), new object[]
                            {
                                attribute.LocalName,
                                StringTable.GetString(-908922196),
                                StringTable.GetString(-908923691)
                            }), section);
                        }

                        registryPath = attribute.Value;
                    }
                    else
                    {
                        throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922578), new object[]
                        {
                            attribute.LocalName,
                            StringTable.GetString(-908937176)
                        }), section);
                    }
                }

                // With neither a name nor a registry path there is nothing to add, so the element
                // is rejected.
                if (headerName == null && registryPath == null)
                {
                    throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922482), new object[]
                    {
                        StringTable.GetString(-908922541),
                        StringTable.GetString(-908923691)
                    }), child);
                }

                // A name alone, with no value and no registry path, is also rejected.
                if (headerName != null && headerValue == null && registryPath == null)
                {
                    throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922482), new object[]
                    {
                        StringTable.GetString(-908922196),
                        StringTable.GetString(-908923691)
                    }), child);
                }

                try
                {
                    // With a registry path, every string value under the key becomes a header. If
                    // a name is also given, only value names that begin with it, ignoring case,
                    // are used.
                    if (registryPath != null)
                    {
                        using (new DisposableGuard())
                        {
                            using (Microsoft.Win32.RegistryKey key = SupportUtilities.OpenRegistryKey(registryPath, false))
                            {
                                // A missing key adds nothing and raises no error.
                                if (key != null)
                                {
                                    foreach (string valueName in key.GetValueNames())
                                    {
                                        if (headerName == null || string.Compare(valueName, 0, headerName, 0, headerName.Length, true) == 0)
                                        {
                                            string registryValue = key.GetValue(valueName) as string;
                                            // Registry values that are not strings, such as
                                            // numbers or binary data, are skipped.
                                            if (registryValue != null)
                                            {
                                                // The header name is the value name up to its first
                                                // colon, so several registry values can feed one
                                                // header: with the filter Accept, the values
                                                // Accept:1 and Accept:2 both add an Accept header.
                                                int separator = valueName.IndexOf(':');
                                                if (separator == -1)
                                                {
                                                    config.Headers.Add(valueName, registryValue);
                                                }
                                                else
                                                {
                                                    config.Headers.Add(valueName.Substring(0, separator), registryValue);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (headerValue.StartsWith(StringTable.GetString(-908922396)))
                    {
                        // A value that starts with the looked-up prefix is treated as a registry
                        // key path, and the key's default (unnamed) value replaces it.
                        using (new DisposableGuard())
                        {
                            using (Microsoft.Win32.RegistryKey key = SupportUtilities.OpenRegistryKey(headerValue, false))
                            {
                                if (key != null)
                                {
                                    headerValue = key.GetValue(null) as string;
                                }
                                else
                                {
                                    headerValue = null;
                                }
                            }
                        }

                        // When the key is missing or its default value is not a string, no header
                        // is added.
                        if (headerValue != null)
                        {
                            config.Headers.Add(headerName, headerValue);
                        }
                    }
                    else
                    {
                        // Any other value is added literally, as written in the attribute.
                        config.Headers.Add(headerName, headerValue);
                    }
                }
                catch (System.Configuration.ConfigurationException)
                {
                    // Configuration exceptions raised in the block keep their own message and
                    // node. Every other failure, such as a failure while reading the registry, is
                    // wrapped with the section as context.
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922412), System.Array.Empty<object>()), ex, section);
                }
            }
            else
            {
                // Any other element name is rejected, and the error points at that child element.
                throw new System.Configuration.ConfigurationErrorsException(ResourceFormatter.Format(StringTable.GetString(-908922828), new object[]
                {
                    child.Name
                }), child);
            }
        }

        return config;
    }

}
