/*
 * Holds the engine's version values as an immutable record that extends EngineInfo, each value set
 * once through an init accessor. ToString, PrintMembers, GetHashCode, Equals and the private copy
 * constructor each handle the base record first and then the eight added fields in the same
 * declaration order. Equality and hashing use the default comparers for Version and string, so two
 * null fields count as equal.
 */
using Calvotor.Abstractions.Engine;
using System;
using System.Collections.Generic;
using System.Text;

namespace Calvotor.Aura.Manager.Engine
{

internal sealed record AuraEngineInfo : EngineInfo
{
    private readonly Version _driverPackageVersion;
    private readonly Version _enginePackageVersion;
    private readonly string _productVersion;
    private readonly string _virusVersion;
    private readonly string _databaseVersion;
    private readonly string _updateVersion;
    private readonly string _yrScanVersion;
    private readonly string _mLearnVersion;

    /// <summary>
    /// Init-only, like the seven properties below: it can be assigned only in an object initializer
    /// or a with-expression, and after that the instance stays unchanged.
    /// </summary>
    public Version DriverPackageVersion
    {
        get
        {
            return _driverPackageVersion;
        }
        init
        {
            _driverPackageVersion = value;
        }
    }

    public Version EnginePackageVersion
    {
        get
        {
            return _enginePackageVersion;
        }
        init
        {
            _enginePackageVersion = value;
        }
    }

    public string ProductVersion
    {
        get
        {
            return _productVersion;
        }
        init
        {
            _productVersion = value;
        }
    }

    public string VirusVersion
    {
        get
        {
            return _virusVersion;
        }
        init
        {
            _virusVersion = value;
        }
    }

    public string DatabaseVersion
    {
        get
        {
            return _databaseVersion;
        }
        init
        {
            _databaseVersion = value;
        }
    }

    public string UpdateVersion
    {
        get
        {
            return _updateVersion;
        }
        init
        {
            _updateVersion = value;
        }
    }

    public string YrScanVersion
    {
        get
        {
            return _yrScanVersion;
        }
        init
        {
            _yrScanVersion = value;
        }
    }

    public string MLearnVersion
    {
        get
        {
            return _mLearnVersion;
        }
        init
        {
            _mLearnVersion = value;
        }
    }

    /// <summary>
    /// Leaves every field null until an object initializer sets it through the init accessors.
    /// </summary>
    public AuraEngineInfo()
    {
    }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("AuraEngineInfo");
        stringBuilder.Append(" { ");
        // PrintMembers returns true when it wrote member text, so a space goes before the closing
        // brace, giving "AuraEngineInfo { ... MLearnVersion = x }".
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        // A true result means the base wrote members, so a comma separates them from this record's
        // first pair; otherwise output starts directly with DriverPackageVersion.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("DriverPackageVersion");
        builder.Append(" = ");
        // A null value appends nothing, leaving "DriverPackageVersion = " with an empty right
        // side; the string fields below behave the same way.
        builder.Append(DriverPackageVersion);
        builder.Append(", ");
        builder.Append("EnginePackageVersion");
        builder.Append(" = ");
        builder.Append(EnginePackageVersion);
        builder.Append(", ");
        builder.Append("ProductVersion");
        builder.Append(" = ");
        builder.Append(ProductVersion);
        builder.Append(", ");
        builder.Append("VirusVersion");
        builder.Append(" = ");
        builder.Append(VirusVersion);
        builder.Append(", ");
        builder.Append("DatabaseVersion");
        builder.Append(" = ");
        builder.Append(DatabaseVersion);
        builder.Append(", ");
        builder.Append("UpdateVersion");
        builder.Append(" = ");
        builder.Append(UpdateVersion);
        builder.Append(", ");
        builder.Append("YrScanVersion");
        builder.Append(" = ");
        builder.Append(YrScanVersion);
        builder.Append(", ");
        builder.Append("MLearnVersion");
        builder.Append(" = ");
        builder.Append(MLearnVersion);
        // Always true because the eight pairs are always written, which makes ToString add the
        // trailing space.
        return true;
    }

    public override int GetHashCode()
    {
        // Starts from the base hash, then for each field in declaration order multiplies the
        // running value by the same constant and adds that field's hash; overflow wraps in the
        // default unchecked context, and a null field adds 0.
        return (((((((base.GetHashCode() * -1521134295 + EqualityComparer<Version>.Default.GetHashCode(_driverPackageVersion)) * -1521134295 + EqualityComparer<Version>.Default.GetHashCode(_enginePackageVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_productVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_virusVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_databaseVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_updateVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_yrScanVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_mLearnVersion);
    }

    /// <summary>
    /// Returns early on the same reference; otherwise the base comparison runs first and the fields
    /// are then compared in declaration order, stopping at the first mismatch.
    /// </summary>
    public bool Equals(AuraEngineInfo other)
    {
        return (object)this == other || (base.Equals((EngineInfo)other) && EqualityComparer<Version>.Default.Equals(_driverPackageVersion, other._driverPackageVersion) && EqualityComparer<Version>.Default.Equals(_enginePackageVersion, other._enginePackageVersion) && EqualityComparer<string>.Default.Equals(_productVersion, other._productVersion) && EqualityComparer<string>.Default.Equals(_virusVersion, other._virusVersion) && EqualityComparer<string>.Default.Equals(_databaseVersion, other._databaseVersion) && EqualityComparer<string>.Default.Equals(_updateVersion, other._updateVersion) && EqualityComparer<string>.Default.Equals(_yrScanVersion, other._yrScanVersion) && EqualityComparer<string>.Default.Equals(_mLearnVersion, other._mLearnVersion));
    }

    /// <summary>
    /// Copies the base state through EngineInfo's copy constructor, then assigns each added field,
    /// so the copy shares the same Version and string instances as the original.
    /// </summary>
    private AuraEngineInfo(AuraEngineInfo original)
        : base((EngineInfo)original)
    {
        _driverPackageVersion = original._driverPackageVersion;
        _enginePackageVersion = original._enginePackageVersion;
        _productVersion = original._productVersion;
        _virusVersion = original._virusVersion;
        _databaseVersion = original._databaseVersion;
        _updateVersion = original._updateVersion;
        _yrScanVersion = original._yrScanVersion;
        _mLearnVersion = original._mLearnVersion;
    }
}

}
