-- The cloud record of trial activations, read and written by CloudAppSettings.
CREATE TABLE IF NOT EXISTS TrialActivations (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    AppName VARCHAR(100) NOT NULL,
    UserEmail VARCHAR(255) NOT NULL,
    ActivatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
