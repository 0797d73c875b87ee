/*
 * Log entry implementing IEntityMetadata that keeps an identity, a name and a description, and
 * records DateTime.Now (local time) at construction. All four are exposed through getter methods
 * and never reassigned.
 */
#pragma warning disable

using System;

internal sealed class LogMessage : IEntityMetadata {
    private DateTime createdAt;
    private EntityIdentity identity;
    private String name;
    private String description;

    /// <summary>
    /// Passes String.Empty as the description, so entries built this way never hold a null
    /// description.
    /// </summary>
    public LogMessage (
        EntityIdentity identity,
        String name) : this (identity, name, String.Empty) {
    }

    public LogMessage (
        EntityIdentity identity,
        String name,
        String description) {
        createdAt = DateTime.Now;
        this.identity = identity;
        this.name = name;
        this.description = description;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public DateTime Timestamp () {
        return createdAt;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public EntityIdentity Identity () {
        return identity;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public String Name () {
        return name;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public String Description () {
        return description;
    }
}
