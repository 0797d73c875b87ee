/*
 * Builds a RequestOptions object from a configuration section. Attributes on the section set the
 * timeout, the enabled flag and the user agent, and child elements add a web proxy or headers. A
 * header value can be given literally, taken from one registry key's default value, or collected
 * from every matching value under a registry key. Unknown names, values that fail to convert and
 * failed header lookups all end in a ConfigurationErrorsException. On platforms other than Windows
 * the method throws without reading the section.
 */
using System;
using System.Configuration;
using System.Xml;

internal sealed class LicenseSectionHandler : IConfigurationSectionHandler
{
	public object Create(object parent, object configContext, XmlNode section)
	{
		if (PlatformInfo.IsWindows())
		{
			// A parent that is a RequestOptions is modified in place rather than copied, so outer
			// settings carry over and are overwritten attribute by attribute.
			var options = !(parent is RequestOptions) ? new RequestOptions() : parent as RequestOptions;
			if (section == null)
			{
				// With no section node, the parent's options, or fresh defaults, come back
				// unchanged.
				return options;
			}

			foreach (XmlAttribute xmlAttribute in section.Attributes)
			{
				string result;
				if ((result = xmlAttribute.LocalName) != null)
				{
					if (!(result == StringLookup.GetString(1159790445)))
					{
						if (!(result == StringLookup.GetString(1159790448)))
						{
							if (result == StringLookup.GetString(1159790492))
							{
								options.UserAgent = xmlAttribute.Value;
								continue;
							}
						} else
						{
							try
							{
								// Trimming lets padded values parse. XmlConvert accepts only XML
								// boolean spellings, and a FormatException is wrapped together
								// with the attribute's value and name.
								options.Enabled = XmlConvert.ToBoolean(xmlAttribute.Value.Trim());
								continue;
							} catch (FormatException enabledException)
							{
								throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790511),
										xmlAttribute.Value,
										StringLookup.GetString(1159790448),
										StringLookup.GetString(1159790537)),
									enabledException,
									section);
							}
						}
					} else
					{
						try
						{
							options.Timeout = XmlConvert.ToInt32(xmlAttribute.Value.Trim());
							continue;
						} catch (FormatException timeoutException)
						{
							throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790511),
									xmlAttribute.Value,
									StringLookup.GetString(1159790445),
									StringLookup.GetString(1159790537)),
								timeoutException,
								section);
						}
					}
				}

				// This throw is reached only when the attribute name matched none of the three
				// known names, because each known branch ends in continue or throw.
				throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790555),
						xmlAttribute.LocalName,
						StringLookup.GetString(1159762513)),
					section);
			}

			foreach (XmlNode xmlNode in section.ChildNodes)
			{
				// Whitespace, comments and other non-element nodes are skipped. The proxy element
				// is matched on its full Name and the header element on its LocalName, so a
				// prefixed proxy element falls through to the header check.
				if (xmlNode.NodeType != XmlNodeType.Element)
				{
					continue;
				}

				if (xmlNode.Name == StringLookup.GetString(1159790577))
				{
					string userName = null;
					string domain = null;
					string password = null;
					string proxyAddress = null;
					// Each of the four proxy attributes is stored trimmed. A repeated attribute
					// keeps its last value, and any other attribute name throws.
					foreach (XmlAttribute proxyAttribute in xmlNode.Attributes)
					{
						string result;
						if ((result = proxyAttribute.LocalName) != null)
						{
							if (!(result == StringLookup.GetString(1159790085)))
							{
								if (!(result == StringLookup.GetString(1159790100)))
								{
									if (!(result == StringLookup.GetString(1159790123)))
									{
										if (result == StringLookup.GetString(1159765021))
										{
											if (proxyAttribute.Value != null)
											{
												proxyAddress = proxyAttribute.Value.Trim();
											}

											continue;
										}
									} else
									{
										if (proxyAttribute.Value != null)
										{
											domain = proxyAttribute.Value.Trim();
										}

										continue;
									}
								} else
								{
									if (proxyAttribute.Value != null)
									{
										password = proxyAttribute.Value.Trim();
									}

									continue;
								}
							} else
							{
								if (proxyAttribute.Value != null)
								{
									userName = proxyAttribute.Value.Trim();
								}

								continue;
							}
						}

						throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790555),
								proxyAttribute.LocalName,
								StringLookup.GetString(1159790577)),
							section);
					}

					// When no domain attribute was given, SplitDomainUser receives the user name,
					// and its two outputs replace the user name and the domain.
					if (domain == null && userName != null)
					{
						SecurityConfig.SplitDomainUser(userName, out userName, out domain);
					}

					// The proxy is built even when some or all of the four values are still null.
					options.Proxy = SecurityConfig.CreateWebProxy(proxyAddress, userName, password, domain);
				} else
				{
					if (xmlNode.LocalName != StringLookup.GetString(1159785955))
					{
						throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790273),
								xmlNode.Name),
							xmlNode);
					}

					// A header element takes a name, a literal value or a registry path. Value and
					// path exclude each other, so whichever of the two appears second throws.
					string headerName = null;
					string headerValue = null;
					string registryPath = null;
					foreach (XmlAttribute headerAttribute in xmlNode.Attributes)
					{
						string result;
						if ((result = headerAttribute.LocalName) != null)
						{
							if (!(result == StringLookup.GetString(1159790136)))
							{
								if (!(result == StringLookup.GetString(1159767779)))
								{
									if (result == StringLookup.GetString(1159790154))
									{
										if (headerValue != null)
										{
											throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790169),
													headerAttribute.LocalName,
													StringLookup.GetString(1159767779),
													StringLookup.GetString(1159785955)),
												section);
										}

										registryPath = headerAttribute.Value;
										continue;
									}
								} else
								{
									if (registryPath != null)
									{
										throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790169),
												headerAttribute.LocalName,
												StringLookup.GetString(1159790154),
												StringLookup.GetString(1159785955)),
											section);
									}

									headerValue = headerAttribute.Value;
									continue;
								}
							} else
							{
								headerName = headerAttribute.Value.Trim();
								continue;
							}
						}

						throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790555),
								headerAttribute.LocalName,
								StringLookup.GetString(1159761880)),
							section);
					}

					// The name may be left out only when a registry path is given, and a name with
					// neither a value nor a path also throws.
					if (headerName == null && registryPath == null)
					{
						throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790203),
								StringLookup.GetString(1159790136),
								StringLookup.GetString(1159785955)),
							xmlNode);
					}

					if (headerName != null && headerValue == null && registryPath == null)
					{
						throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790203),
								StringLookup.GetString(1159767779),
								StringLookup.GetString(1159785955)),
							xmlNode);
					}

					try
					{
						// With a registry path, each string value under the key whose name starts
						// with headerName, ignoring case, becomes a header. When no name was
						// given, every string value does, and a missing key adds nothing.
						if (registryPath != null)
						{
							using (new ScopeGuard())
							{
								using (var registryKey = SecurityConfig.OpenRegistryKey(registryPath, false))
								{
									if (registryKey != null)
									{
										var valueNames = registryKey.GetValueNames();
										foreach (var valueName in valueNames)
										{
											// string.Compare over headerName.Length characters
											// acts as a case-insensitive prefix test: a headerName
											// of "Acc" matches the value name "ACCEPT:2" but not
											// "Ac".
											if (headerName == null || string.Compare(valueName,
												    0,
												    headerName,
												    0,
												    headerName.Length,
												    true) == 0)
											{
												var registryValue = registryKey.GetValue(valueName) as string;
												if (registryValue != null)
												{
													// Text from the first colon onward is dropped from
													// the header name, so "ACCEPT:2" adds a header named
													// "ACCEPT".
													var separator = valueName.IndexOf(':');
													if (separator == -1)
													{
														options.Headers.Add(valueName,
															registryValue);
													} else
													{
														options.Headers.Add(valueName.Substring(0,
																separator),
															registryValue);
													}
												}
											}
										}
									}
								}
							}

							continue;
						}

						// A value that starts with this prefix is itself opened as a registry key,
						// and that key's default value replaces it. A missing key or a non-string
						// default adds no header.
						if (headerValue.StartsWith(StringLookup.GetString(1159790225)))
						{
							using (new ScopeGuard())
							{
								using (var valueKey = SecurityConfig.OpenRegistryKey(headerValue,
									       false))
								{
									if (valueKey != null)
									{
										headerValue = valueKey.GetValue(null) as string;
									} else
									{
										headerValue = null;
									}
								}
							}

							if (headerValue != null)
							{
								options.Headers.Add(headerName,
									headerValue);
							}
						} else
						{
							options.Headers.Add(headerName,
								headerValue);
						}
					} catch (ConfigurationException)
					{
						// ConfigurationErrorsException derives from ConfigurationException, so the
						// errors thrown above pass through unchanged, while any other failure is
						// wrapped below.
						throw;
					} catch (Exception headerException)
					{
						throw new ConfigurationErrorsException(Formatter.FormatMessage(StringLookup.GetString(1159790241)),
							headerException,
							section);
					}
				}
			}

			return options;
		}

		throw new ConfigurationErrorsException(StringLookup.GetString(1159790305));
	}
}
