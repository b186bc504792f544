using System;

namespace Torritix.Client.Framework.Common.Annotations
{
    /// <summary>
    /// Names the interface under which the agent publishes the plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PublishedInterfaceAttribute : Attribute
    {
        /// <summary>
        /// Publishes the plugin under the given interface.
        /// </summary>
        public PublishedInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        /// <summary>
        /// Gets the published interface.
        /// </summary>
        public Type InterfaceType { get; }
    }

    /// <summary>
    /// Identifies a plugin class to the agent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        /// <summary>
        /// Identifies the plugin by id and name.
        /// </summary>
        public PluginAttribute(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Gets the plugin id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the plugin name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets or sets the plugin version.
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// Describes a plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DescriptorAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Names the publisher of a plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PublisherAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the publisher name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the publisher website.
        /// </summary>
        public string Website { get; set; }

        /// <summary>
        /// Gets or sets the support contact.
        /// </summary>
        public string Support { get; set; }
    }

    /// <summary>
    /// Names a plugin that must be loaded before this one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PluginRequiresAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the id of the required plugin.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the version of the required plugin.
        /// </summary>
        public string Version { get; set; }
    }
}
