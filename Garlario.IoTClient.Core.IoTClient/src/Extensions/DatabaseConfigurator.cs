/*
 * Registers two SQLite database contexts, one for configuration and one for reporting, each with a
 * password-protected connection string. AddDatabase first makes sure the database folder exists
 * and builds a file path for each database. It then asks the software security module for each
 * database's access key and appends that key to the matching connection string before registering
 * the contexts. The connection strings are captured in the registration lambdas, so each password
 * is looked up once, at registration, and stays fixed for the life of the process.
 */
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Core.Configuration;
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.InternalReportingModule.Dal;
using Garlario.IoTClient.SoftwareSecurityModule;
using Garlario.IoTClient.SoftwareSecurityModule.Wrapper;
using Garlario.IoTClient.SoftwareSecurityModule.Xml;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.Extensions;

public static class DatabaseConfigurator
{
    public static void AddDatabase(this WebApplicationBuilder builder, ILoggingChannelFactory loggingChannelFactory)
    {
        //Ordinary way of creating database connections
        var databaseFolder = ApplicationFolders.GetDatabaseFolder();
        // SQLite creates a missing database file but not a missing folder, so the folder has to
        // exist before any context opens its connection.
        if (!Directory.Exists(databaseFolder))
        {
            Directory.CreateDirectory(databaseFolder);
        }

        var configurationConnectionString = "Data Source=" + Path.Combine(databaseFolder, "configurations.db");
        var reportingConnectionString = "Data Source=" + Path.Combine(databaseFolder, "reporting.db");
        
        //Get database passwords
        var nativeWrapper = new SoftwareSecurityNativeWrapper();
        var xmlTransform = new XmlDigitalSignatureTransform(loggingChannelFactory);
        var securityModule = new SoftwareSecurityModule.SoftwareSecurityModule(nativeWrapper, xmlTransform);
        // Each database has its own key name, so the two files are opened with separate passwords.
        var configurationDbPassword = securityModule.GetAccessKey("IoTClientConfigurationDb");
        var reportingDbPassword = securityModule.GetAccessKey("IoTClientReportingDb");
        
        //Database Connection strings
        configurationConnectionString += ";Password=" + configurationDbPassword;
        reportingConnectionString += ";Password=" + reportingDbPassword;
        
        // Split queries load each included collection with its own SQL statement instead of one
        // joined query. Both the context and its options are scoped, so each request or created
        // scope gets its own context.
        builder.Services.AddDbContext<ConfigurationDbContext>(contextOptionsBuilder =>
                contextOptionsBuilder.UseSqlite(configurationConnectionString, 
                dbContextOptions =>dbContextOptions.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)
                
            ),
            ServiceLifetime.Scoped,
            ServiceLifetime.Scoped
        );
        
        
        // Set up the same way as the configuration context, but against reporting.db with its own
        // password.
        builder.Services.AddDbContext<ReportingDbContext>(contextOptionsBuilder =>
                contextOptionsBuilder.UseSqlite(reportingConnectionString, 
                    dbContextOptions =>dbContextOptions.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)
                ),
            ServiceLifetime.Scoped,
            ServiceLifetime.Scoped
        );
    }
}
